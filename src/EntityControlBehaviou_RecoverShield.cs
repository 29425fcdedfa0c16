/*
 * Regenerates the entity's shield once enough time has passed since it last took damage from
 * another source. Setup creates a stopwatch, starts it with the configured wait time and
 * subscribes to the model's damage event, and any damage that is not self-damage restarts that
 * wait. Each update, once the stopwatch's normalized time reaches 1, the shield grows by a
 * per-second fraction of the maximum shield until it reaches that maximum.
 */
using System;
using Warzone.Systems;
using UnityEngine;

public class EntityControlBehaviou_RecoverShield : EntityBehaviourBase<EntityController>
{
    Stopwatch WaitBeforeRechargeTimer;

    public override string BehaviourId
    {
        get
        {
            return EntityControlBehaviourIDs.RECOVER_SHIELD;
        }
    }

    private float WaitTimeBeforeRecharge
    {
        get
        {
            return Model.EntityConfig.ShieldInfo.RegenWaitTime;
        }
    }

    protected override void Setup(EntityModel model, EntityController behaviourHandler)
    {
        base.Setup(model, behaviourHandler);

        WaitBeforeRechargeTimer = new Stopwatch();
        ResetTimer();

        Model.OnEntityDamaged += HandleEntityDamaged;
    }

    private void HandleEntityDamaged(Entity damagedEntity, float damageVal, bool isSelfDamage)
    {
        // Self-damage leaves the timer running, so only damage from others delays recharging.
        if(isSelfDamage)
        {
            return;
        }

        ResetTimer();
    }

    private void ResetTimer()
    {
        // Reset comes before Start so the whole wait is counted again from zero.
        WaitBeforeRechargeTimer.Reset();
        WaitBeforeRechargeTimer.Start(WaitTimeBeforeRecharge);
    }

    protected override void UpdateBehaviour()
    {
        base.UpdateBehaviour();

        //Don't recover if THIS entity recovers
        if(Model.GenericData.GetBool(ModelValueKeys.RECOVERING_AFTER_KILL))
        {
            return;
        }

        //Don't apply recover if entity is already destroyed
        if(Model.IsDestroyed)
        {
            return;
        }

        // This runs only after the recovering-after-kill and destroyed checks, so the wait is not
        // counted in either state.
        WaitBeforeRechargeTimer.UpdateTime();
       
        if(WaitBeforeRechargeTimer.TimePastNormalized >= 1f)
        {
            if(Model.CurrentShield.AsFloat() < Model.MaxShield)
            {
                RechargeShield(Time.deltaTime);
            }
        }
    }

    private void RechargeShield(float deltaChange)
    {
        // The amount scales with frame time and max shield: with a frame time of 0.02, a regen
        // speed of 0.5 and a max shield of 100, this adds 1 point.
        float rechargeVal = deltaChange * Model.ShieldRegenSpeed * Model.MaxShield;
        float newVal = Math.Min(Model.MaxShield, Model.CurrentShield.AsFloat() + rechargeVal);

        // Health is passed back unchanged, so only the shield value moves.
        Model.SetHealth(Model.CurrentHealth.AsFloat(), newVal);
    }

}
