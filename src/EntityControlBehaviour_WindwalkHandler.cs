/*
 * Keeps an entity hidden ("windwalk") except for a short time after it attacks or is hurt by
 * something else. Deployment hides it. Shooting, dealing melee damage or taking damage that is not
 * self-inflicted makes it visible again and starts a countdown, and when the countdown runs out
 * the entity is hidden again. The state is stored as the "InWindwalk" flag in the model's
 * GenericData. The OnGoingIntoWindwalk and OnLoosingWindwalk generic events fire only when that
 * flag actually changes.
 */
using Photon;
using UnityEngine;
using Warzone.Systems;


public class EntityControlBehaviour_WindwalkHandler : EntityBehaviourBase<EntityController>
{
    #region Private Members

    /// <summary>
    /// Countdown that re-hides the entity. It is created in Setup, so StopWindwalk and
    /// UpdateBehaviour must not run before Setup.
    /// </summary>
    private Stopwatch TimeUntilWindwalkTimer;
    private float TimeUntilWindwalk = 3f;

    #endregion


    #region Implementation of EntityControlBehaviourBase<EntityController>

    public override string BehaviourId
    {
        get { return "WindwalkHandler"; }
    }

    protected override void Setup(EntityModel model, EntityController behaviourHandler)
    {
        base.Setup(model, behaviourHandler);

        // Replaces the field's initial value with GetWindwalkTime's result, which is 3 seconds.
        TimeUntilWindwalk = GetWindwalkTime();

        // Starting at false makes the first StartWindwalk, on deployment, count as a transition
        // and fire OnGoingIntoWindwalk.
        Model.GenericData.SetBool("InWindwalk", false);

        TimeUntilWindwalkTimer = new Stopwatch();

        Model.OnShooting += HandleUnitStartsAttacking;
        Model.OnMeleeDamageDealt += HandleUnitStartsAttacking;
        Model.OnEntityDamaged += HandleUnitDamaged;
    }

    protected override void OnDestroyBehaviour()
    {
        base.OnDestroyBehaviour();

        // Mirrors the subscriptions made in Setup, so the model stops calling into this behaviour
        // once it is destroyed.
        Model.OnShooting -= HandleUnitStartsAttacking;
        Model.OnMeleeDamageDealt -= HandleUnitStartsAttacking;
        Model.OnEntityDamaged -= HandleUnitDamaged;
    }

    private void HandleUnitStartsAttacking(AttackHandler ignoredHandler,Entity ignoredTarget)
    {
        StopWindwalk();
    }

    private void HandleUnitDamaged(Entity ignoredOwnEntity, float ignoredDmgVal, bool isSelfDmg)
    {
        // Damage the entity deals to itself does not reveal it.
        if (!isSelfDmg)
        {
            StopWindwalk();
        }
    }

    protected override void HandleEntityDeployed()
    {
        base.HandleEntityDeployed();

        StartWindwalk();
    }
    #endregion


    #region Windwalk Mechanics
    
    private float GetWindwalkTime()
    {
        return 3f;
    }

    private void StopWindwalk()
    {
        // The loss event fires only when the entity was hidden. The countdown still restarts on
        // every attack or hit while the entity is visible, so each new attack or hit calls Start
        // again with the full delay.
        if (Model.GenericData.GetBool("InWindwalk"))
        {
            Model.FireGenericEvent("OnLoosingWindwalk", null);
        }
        Model.GenericData.SetBool("InWindwalk", false);
        Model.SetHiddenState(false);
        
        TimeUntilWindwalkTimer.Start(TimeUntilWindwalk);
        TimeUntilWindwalkTimer.OnTimeIsUp += StartWindwalk;
    }

    private void StartWindwalk()
    {

        if (!Model.GenericData.GetBool("InWindwalk"))
        {
            Model.FireGenericEvent("OnGoingIntoWindwalk", null);
        }
        Model.GenericData.SetBool("InWindwalk",true);
        Model.SetHiddenState(true);
        // Tells the level that this entity's hidden state changed, so listeners there see it
        // become hidden.
        Level.Instance.FireEntityHiddenStateChanged(Model.OwnEntity);
        // Stopping the timer and detaching StartWindwalk keeps the countdown from firing again
        // until the next StopWindwalk subscribes.
        TimeUntilWindwalkTimer.Stop();
        TimeUntilWindwalkTimer.OnTimeIsUp -= StartWindwalk;
    }


    #endregion

    #region Updating

    protected override void UpdateBehaviour()
    {
        base.UpdateBehaviour();

        // The countdown only advances here, so it progresses only while this behaviour is being
        // updated.
        TimeUntilWindwalkTimer.UpdateTime();
    }

    #endregion
}
