/*
 * Moves a set of objects along their local Y axis, following a curve, shortly before the primary
 * weapon's attack becomes ready. In the None state each update checks the attack timer. Once the
 * timer enters the window, a stopwatch starts and the state passes through Reversing and
 * FinishReversing, firing "OnStartReversing" and "OnFinishReversing" generic events. The state
 * returns to None when the stopwatch completes. Positions are offsets from the local positions
 * captured in Setup.
 */
using System.Collections.Generic;
using UnityEngine;
using Warzone.Systems;

public class EntityViewBehaviour_MoveReverseOnAttack : EntityBehaviourBase<EntityView>
{
	public enum MoveReverseState
	{
		None = 0,
		Reversing,
		FinishReversing
	}

	public AnimationCurve ReverseCurve;
	public List<GameObject> MoveTargetObjects;
	public float TotalReverseTime;
	public float MaxReverseDistance;
	public float TimeToStartReversing;
	public float StartMoveForwardTimeNoramlized;

	private MoveReverseState CurrentReverseState;
	private Warzone.Systems.Stopwatch ReverseWatch;
	private List<Vector3> TargetObjectsStartingPos;
	private AttackHandler WatchedAttackhandler;
	/// <summary>
	/// The default curve goes from 0 down to -1 at the halfway point and back to 0. With a positive
	/// MaxReverseDistance, the objects dip toward negative Y and return.
	/// </summary>
	private readonly AnimationCurve DEFAULT_REVERSE_CURVE = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, -1f), new Keyframe(1f, 0f));

	public override string BehaviourId {
		get
		{
			return "MoveReverseOnAttack";
		}
	}

	public EntityViewBehaviour_MoveReverseOnAttack()
	{
		// Set in the constructor, so a newly added component starts with the default curve.
		ReverseCurve = DEFAULT_REVERSE_CURVE;
	}

	protected override void Setup(EntityModel model, EntityView behaviourHandler)
	{
		base.Setup(model, behaviourHandler);
		WatchedAttackhandler = Model.PrimaryWeaponAttackHandler;
		CurrentReverseState = MoveReverseState.None;
		ReverseWatch = new Warzone.Systems.Stopwatch();
		TargetObjectsStartingPos = new List<Vector3>();
		// Starting positions share indexes with MoveTargetObjects, and HandleReversing relies on
		// that pairing. The list must therefore stay the same after Setup.
		MoveTargetObjects.For((x, i) => {
			TargetObjectsStartingPos.Add(x.transform.localPosition);
		});
	}

	protected override void OnDestroyBehaviour()
	{
		base.OnDestroyBehaviour();
	}

	private void StartReversing()
	{
		ReverseWatch.Start(TotalReverseTime);
		CurrentReverseState = MoveReverseState.Reversing;

		Model.FireGenericEvent("OnStartReversing", null);
	}

	protected override void UpdateBehaviour()
	{
		base.UpdateBehaviour();
		switch (CurrentReverseState) {
			case MoveReverseState.Reversing:
			case MoveReverseState.FinishReversing:
				HandleReversing();
				break;
			case MoveReverseState.None:
				// With TimeToStartReversing at 1 s, for example, reversing starts while the time
				// left is above 0.2 s and at most 1 s. Below 0.2 s nothing starts.
				bool attacksCloseToReady = WatchedAttackhandler.TimeUntilAttackReady <= TimeToStartReversing && WatchedAttackhandler.TimeUntilAttackReady > TimeToStartReversing * 0.2f;
				if(attacksCloseToReady && WatchedAttackhandler.AttackingAllowed)
				{
					StartReversing();
				}
				break;
			default:
				PrintBehaviourMessage("Unhandled MoveReverseState: "+CurrentReverseState, LogType.Error);
				break;
		}
		
	}

	private void HandleReversing()
	{
		ReverseWatch.UpdateTime();
		var resultPos = Vector3.zero;
		// TimePastNormalized runs from 0 to 1 over TotalReverseTime. At 0.5 with the default curve
		// and a MaxReverseDistance of 0.3, for example, the objects sit 0.3 below their start on
		// Y.
		var curveValue = ReverseCurve.Evaluate(ReverseWatch.TimePastNormalized);
		resultPos.y = curveValue * MaxReverseDistance;
		MoveTargetObjects.For((x, i) => {
			x.transform.localPosition = TargetObjectsStartingPos[i] + resultPos;
		});
		// Fires only once per reverse: on the first update at or past
		// StartMoveForwardTimeNoramlized, while the state is still Reversing.
		if(CurrentReverseState==MoveReverseState.Reversing && ReverseWatch.TimePastNormalized >= StartMoveForwardTimeNoramlized)
		{
			CurrentReverseState = MoveReverseState.FinishReversing;
			Model.FireGenericEvent("OnFinishReversing", null);
		}
		// Ends the reverse; the attack timer is checked again from the next update.
		if(ReverseWatch.TimePastNormalized >= 1f)
		{
			CurrentReverseState = MoveReverseState.None;
		}
	}
	
}
