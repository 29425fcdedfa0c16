/*
 * Drains health at a steady rate, so a full-health entity reaches zero after its configured
 * LifeTime. Each update subtracts MaxHealth / LifeTime times the frame's delta time. The value is
 * computed in TrueSync FP and converted to float for AdjustHealth.
 */
using System;
using TrueSync;

public class EntityControlBehaviour_LooseHealth : EntityBehaviourBase<EntityController>
{

	public override string BehaviourId
	{
		get
		{
			return "LooseHealth";
		}
	}

	private FP DeltaTime
	{
		get
		{
			return (FP)UnityEngine.Time.deltaTime;
		}
	}

	private FP DamagePerSecond
	{
		get
		{
			// A missing model or a zero LifeTime gives a rate of 0, which avoids dividing by zero.
			// For example, MaxHealth 100 and LifeTime 20 give 5 per second, or 0.1 in a 0.02 s
			// frame.
			if ((UnityEngine.Object)Model == (UnityEngine.Object)null || Model.EntityConfig.LifeTime == (FP)0)
			{
				return 0;
			}
			return (FP)Model.MaxHealth / Model.EntityConfig.LifeTime;
		}
	}

	protected override void Setup(EntityModel model, EntityController controller)
	{
		base.Setup(model, controller);
	}

	protected override void UpdateBehaviour()
	{
		LooseHealth();
	}

	private void LooseHealth()
	{
        FP amount = DamagePerSecond * DeltaTime;

        // No drain while the player holds the entity or while it is a ghost.
        if (!(Model.CurrentActionState == EntityActionState.HeldByPlayer) && !Model.IsGhost)
        {
            Model.AdjustHealth(-amount.AsFloat(), true, false);
        }
	}

	protected override void OnDestroyBehaviour()
	{
	}
}
