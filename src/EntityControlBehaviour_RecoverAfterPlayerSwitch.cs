/*
 * Refills health and shield over five seconds after this entity moves to a non-neutral side, then
 * revives it. Setup sets NeedsToRecoverAfterSwitch, which makes the SwitchSide effect in
 * EntityControlBehaviour_KillEffectHandler skip its immediate revive. The Recovering property is
 * stored in GenericData under "RecoveringAfterKill".
 */
using Warzone.Systems;
using UnityEngine;

public class EntityControlBehaviour_RecoverAfterPlayerSwitch : EntityBehaviourBase<EntityController>
{
	private const float RECOVER_TIME = 5f;
	private Stopwatch RecoverWatch;

	public override string BehaviourId
	{
		get
		{
			return "RecoverAfterPlayerSwitch";
		}
	}

	private bool Recovering
	{
		get
		{
			return Model.GenericData.GetBool("RecoveringAfterKill");
		}
		set
		{ 
			Model.GenericData.SetBool("RecoveringAfterKill", value);
		}
	}

	protected override void Setup(EntityModel model, EntityController behaviourHandler)
	{
		base.Setup(model, behaviourHandler);
		Model.GenericData.SetBool("NeedsToRecoverAfterSwitch", true);

		Recovering = false;
		RecoverWatch = new Stopwatch();
		Model.OnSwitchPlayerSide += HandlePlayerSideSwitched;
	}

	private void HandlePlayerSideSwitched(Entity arg1, PlayerSlot arg2, PlayerSlot newSlot)
	{
		if(newSlot != PlayerSlot.Neutral)
		{
			StartRecovering();
		}
	}

	private void StartRecovering()
	{
		Recovering = true;
		RecoverWatch.Start(RECOVER_TIME);
		// Remove before add, so repeated switches keep a single time-up handler.
		RecoverWatch.OnTimeIsUp -= HandleFullyRecovered;
		RecoverWatch.OnTimeIsUp += HandleFullyRecovered;
	}

	protected override void UpdateBehaviour ()
	{
		base.UpdateBehaviour ();
		if(RecoverWatch.IsRunning)
		{
			RecoverWatch.UpdateTime();
			// Both values scale linearly with elapsed time: 2.5 s of 5 gives 0.5, so MaxHealth 200
			// becomes 100 health.
			float targetHp = RecoverWatch.TimePastNormalized * Model.MaxHealth;
            float targetShield = RecoverWatch.TimePastNormalized * Model.MaxShield;
            Model.SetHealth(targetHp, targetShield, false, false);
		}
	}

	private void HandleFullyRecovered()
	{
		RecoverWatch.OnTimeIsUp -= HandleFullyRecovered;
		Recovering = false;
		RecoverWatch.Stop();
		Model.Revive();
	}

	/// <summary>
	/// Stops a running recovery so the time-up handler cannot revive a destroyed entity.
	/// </summary>
	protected override void OnDestroyBehaviour()
	{
		Model.OnSwitchPlayerSide -= HandlePlayerSideSwitched;
		if(RecoverWatch != null && RecoverWatch.IsRunning)
		{
			RecoverWatch.Stop();
			RecoverWatch.OnTimeIsUp -= HandleFullyRecovered;
		}
	}
}
