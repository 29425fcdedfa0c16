/*
 * Rotates and moves the entity toward Model.CurrentMoveTarget every frame while it is moving,
 * starting to move, or flagged as a minion, unless it is disabled or stunned. Each frame the
 * rotation step runs first and stores the angle to the target, which the Tank move type then
 * reads. Translation depends on UnitMoveType. When MoveMinDistance is positive, a registered range
 * counts the entities inside it, and translation pauses while any are present. Action-state
 * changes switch the move sound on and off.
 */
using UnityEngine;
using Warzone.Systems;

public class EntityViewBehaviour_Moving : EntityBehaviourBase<EntityView>
{
	[SerializeField] float RotationSpeed = 1;
	public bool IsMinion;
	public MoveType UnitMoveType;
	/// <summary>
	/// Largest absolute angle to the target, in the units returned by
	/// VectorHelper.SignedAngleBetween, at which a Tank unit drives forward. Above it the unit only
	/// turns.
	/// </summary>
	public int TankMoveAngleThreshold = 35;
	public bool AnimateWheelFacing;
	float AngleToTarget;
	bool EnemyUnitInMinMoveRange;
	/// <summary>
	/// Net count of enter minus leave callbacks from the minimum-move range.
	/// </summary>
	int EntitiesInMinRangeCount;

	public override string BehaviourId
	{
		get
		{
			return "Moving";
		}
	}

	protected override void Setup(EntityModel model, EntityView view)
	{
		base.Setup(model,view);
		if(Model.EntityConfig.MoveMinDistance > 0)
		{
			// Registered only for a positive distance; otherwise EnemyUnitInMinMoveRange stays
			// false and never blocks movement.
			Model.RangeHandler.RegisterRange(Model.EntityConfig.MoveMinDistance, HanleEntityEnteredMinMoveDistance, HandleEntityLeftMinMoveDistance, false, false);
		}
		EntitiesInMinRangeCount = 0;
		Model.OnCurrentActionStateChanged += HandleActionStateChanged;
	}

	public enum MoveType
	{
		Direct,
		Tank,
		Car
	}

	private void HanleEntityEnteredMinMoveDistance(Entity obj)
	{
		EntitiesInMinRangeCount++;
		UpdateEnemyIsInMinMoveRange();
	}

	private void HandleEntityLeftMinMoveDistance(Entity obj)
	{
		EntitiesInMinRangeCount--;
		UpdateEnemyIsInMinMoveRange();
	}

	private void UpdateEnemyIsInMinMoveRange()
	{
		EnemyUnitInMinMoveRange = EntitiesInMinRangeCount > 0;
	}

	private void HandleActionStateChanged(EntityActionState newActionState)
	{
		switch (newActionState) {
			case EntityActionState.StartMoving:
                StartMoving();
				break;
			// Moving needs nothing here because the sound was started by StartMoving. Every other
			// state counts as stopped and silences the sound.
			case EntityActionState.Moving:
				break;
			default:
				HandleUnitNotMoving();
				break;
		}
	}
    private void StartMoving()
	{
		if(IsEnabled)
		{
			HandlerAsView.SetAudioActivation(EntityViewSoundId.Move, true);
			PlayAnimationOnStartMoving();
		}
	}

	// unit just stopped moving
	private void HandleUnitNotMoving()
	{
		HandlerAsView.SetAudioActivation(EntityViewSoundId.Move, false);
	}

	private void PlayAnimationOnStartMoving()
	{

	}
	
	protected override void UpdateBehaviour()
	{
		// Minions move whatever their action state is.
		var isMobile = Model.CurrentActionState == EntityActionState.Moving || Model.CurrentActionState == EntityActionState.StartMoving || IsMinion;
		if(!IsEnabled || !isMobile || Model.IsStunned)
		{
			return;
		}

		UpdateMoving();
	}

	private void UpdateMoving()
	{
		if(Model.IsDestroyed) { return; }
		LookTowardsTarget(Model.CurrentMoveTarget);
		MoveTowardsTarget();
	}
	
	private void MoveTowardsTarget()
	{
		if(Model.CurrentMoveTarget==null)
		{
			return;
		}

		var distanceVector = Model.CurrentMoveTarget.transform.position - Model.OwnEntity.transform.position;

		// Holds position while anything is inside the minimum move distance. Rotation still
		// happens, because LookTowardsTarget already ran this frame.
		if(Model.EntityConfig.MoveMinDistance > 0 && EnemyUnitInMinMoveRange)
		{
			return;
		}

		var moveShift = Model.MoveSpeed * Time.deltaTime;
		// Clamping to the remaining distance prevents overshoot. At speed 4 and a 0.02 s frame the
		// step is 0.08, but with only 0.05 left the unit moves 0.05.
		var distanceToMove = Mathf.Min(moveShift, distanceVector.magnitude);
		var moveDirection = distanceVector.normalized;
		if(!IsMinion)
			moveDirection = moveDirection.ToVector2();
		
		switch (UnitMoveType) {
			case MoveType.Direct:
				Translate(moveDirection, distanceToMove);
				break;
			case MoveType.Tank:
				// A Tank drives along its facing only when roughly aligned, using the
				// AngleToTarget that LookTowardsTarget stored this frame.
				if(Mathf.Abs(AngleToTarget) <= TankMoveAngleThreshold) {
					Translate(Model.OwnEntity.transform.up.ToVector2(), distanceToMove);
				}
				break;
			case MoveType.Car:
				// A Car always drives along its facing and changes heading only through rotation,
				// so it follows a curved path to the target.
				Translate(Model.OwnEntity.transform.up.ToVector2(), distanceToMove);
				break;
			default:
				break;
		}
	}

	private void LookTowardsTarget(GameObject target)
	{
		if(Model.CurrentMoveTarget==null)
		{
			return;
		}

		var distanceVector = Model.CurrentMoveTarget.transform.position - transform.position;
		var directionVector = distanceVector.normalized;
		var angle = Warzone.Helper.VectorHelper.SignedAngleBetween(directionVector, transform.up);
		AngleToTarget = angle;
		
       	if(AnimateWheelFacing)
            Model.FireGenericEvent("WheelAngleChanged",-AngleToTarget);
			
		UpdateRotation(angle);
	}

	public void Translate(Vector3 moveDirection, float moveDistance)
	{
		Model.OwnEntity.transform.position += moveDirection * moveDistance;
	}

	public void Translate(Vector2 moveDirection, float moveDistance)
	{
		Translate(moveDirection.ToVector3(), moveDistance);
	}
	
	public void UpdateRotation(float rotation)
	{
		// The turn per frame is proportional to the remaining angle. With 90 remaining,
		// RotationSpeed 1 and a 1/60 s frame, the entity turns 1.5 this frame, so it slows as it
		// aligns.
		var rotDelta = rotation * Time.deltaTime * RotationSpeed;
		
		Model.OwnEntity.transform.Rotate(new Vector3(0, 0, rotDelta));
	}

	protected override void OnDestroyBehaviour()
	{
		Model.OnCurrentActionStateChanged -= HandleActionStateChanged;
	}

	protected override void HandleUnitDesroyed(Entity obj)
	{
		Model.OnCurrentActionStateChanged -= HandleActionStateChanged;
	}

	protected override void BehaviourEnabled()
	{
		// Restarts the move sound that BehaviourDisabled stopped, if the unit is moving when it is
		// re-enabled.
		if(Model.CurrentActionState==EntityActionState.Moving)
		{
            StartMoving();
		}
	}

	protected override void BehaviourDisabled()
	{
		HandlerAsView.SetAudioActivation(EntityViewSoundId.Move, false);
	}
}
