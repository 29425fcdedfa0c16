/*
 * Drives a black-hole spell entity. Dropping it plays the spawn animation, and the animation event
 * named by the constant below starts the active phase: it stuns every tracked enemy and starts a
 * lifetime stopwatch and an interval damage timer. While that lifetime runs, each frame pulls
 * tracked entities toward the center and stuns again any that no longer carry a Stun mod. When the
 * lifetime ends, the die trigger is set, and the animator's AnimatorFinished callback then kills
 * the entity. Setup has to run before any update, because it creates both stopwatches.
 */
using UnityEngine;

public class EntityControlBehaviour_BlackHoleHandler : EntityBehaviourBase<EntityController>, IAnimationEventTarget
{

    /// <summary>
    /// Compared with the name the animator passes to HandleEventWithName, so it must match that
    /// event's name exactly.
    /// </summary>
    private const string BLACK_HOLE_IMPACT_ANIMATION_EVENT_NAME = "BlackHoleImpactAnimationEvent";

    public  float PullStrength = 10f;

    public Animator BlackHoleAnimator;

    public GameObject ImpactMarker, PositionMarker;

    public Triggerable2DColliderRelay ColliderRelay;

    /// <summary>
    /// Read from the spell's AttackRange and used as both the marker scale and the collider radius,
    /// so the visuals and the pull area agree.
    /// </summary>
    float OuterRange;

    Warzone.Systems.Stopwatch LifetimeWatch;
    Warzone.Systems.Stopwatch DamageTimer;

    AreaDamageHandler DamageHandler;

    public override string BehaviourId { get { return "BlackHoleHandler"; } }

    float LifeTime {  get { return Model.EntityConfig.LifeTime.AsFloat();  } }
    float AttackSpeed { get { return Model.EntityConfig.SpellConfig.AttackSpeed.AsFloat(); } }

    protected override void Setup(EntityModel model, EntityController behaviourHandler)
    {
        base.Setup(model, behaviourHandler);

        // Entering the animator state that carries AnimatorFinished kills the entity.
        BlackHoleAnimator.GetBehaviour<AnimatorFinished>().OnStateEntered += HandleReadyToDestroy;

        OuterRange = Model.EntityConfig.SpellConfig.AttackRange.AsFloat();

        PositionMarker.transform.localScale = new Vector3(OuterRange, OuterRange, OuterRange);
        ImpactMarker.transform.localScale = new Vector3(OuterRange, OuterRange, OuterRange);
        // The relay only tracks entities from another player slot, so pull, stun and damage skip
        // this entity's own side.
        ColliderRelay.EntityTrackingTestDelegate = EntityFilterDelegate;
        (ColliderRelay.Collider as CircleCollider2D).radius = OuterRange;

        // Lifetime and attack speed are pushed into the weapon effect definition before
        // DamageHandler is set up with it.
        Model.EntityConfig.SpellConfig.WeaponEffectDefinition.SetSpreadEffectValues(LifeTime, AttackSpeed);

        DamageTimer = new Warzone.Systems.Stopwatch();
        LifetimeWatch = new Warzone.Systems.Stopwatch();

        DamageTimer.OnIntervalReached += DealDamage;

        LifetimeWatch.OnTimeIsUp += HandleLifeTimeOver;

        DamageHandler = new AreaDamageHandler();
        DamageHandler.Setup(Model.OwnEntity, Model.PlayerSlotBelongingTo, 
            Player.GetEnemySlotForSlot(Model.PlayerSlotBelongingTo),  
            Model.EntityConfig.SpellConfig.WeaponEffectDefinition);
    }


    private bool EntityFilterDelegate(Entity entity) {
        if (entity.Model.PlayerSlotBelongingTo != this.Model.PlayerSlotBelongingTo)
            return true;

        return false;
    }

    private void HandleReadyToDestroy()
    {
        Model.Kill();
    }

    protected override void UpdateBehaviour()
    {
        base.UpdateBehaviour();

        LifetimeWatch.UpdateTime();

        if (DamageTimer.IsRunning)
            DamageTimer.UpdateTime();

        // Pull runs only while the lifetime stopwatch is active: it hasn't started before the
        // impact event, and RunningTimeLeft reaches 0 once it expires.
        if (LifetimeWatch.IsRunning && LifetimeWatch.RunningTimeLeft > 0)
        {
            foreach (var entity in ColliderRelay.TrackedEntities)
            {
                // Points from the entity to the black hole, so the force pulls inward.
                Vector2 distVec = Model.OwnEntity.transform.position.ToVector2() - entity.transform.position.ToVector2();
                float distMagn = distVec.magnitude;
                Vector2 pullDir = distVec.normalized;
                // The pull is linear in distance. With PullStrength 10, an entity 2 units away
                // gets a force of 20, so farther entities are pulled harder, and one exactly at
                // the center gets a zero normalized direction and no force.
                float pullStrength = GetPullStrengthFromMagnitude(distMagn);
                Vector2 pullForce = pullDir * pullStrength;

                entity.Model.Rigidbody2D.AddForce(pullForce);

                // Uses the remaining lifetime as the duration, so the stun ends when the hole
                // does. An entity that still has a Stun mod isn't given another.
                if (!entity.Model.HasStatMod("Stun"))
                    StunEntity(entity, LifetimeWatch.RunningTimeLeft);
            }
        }
    }

    private float GetPullStrengthFromMagnitude(float distMagn)
    {
        return distMagn * PullStrength;
    }

    private void StunEntity(Entity entity, float duration)
    {
        entity.Model.AddStatMod(StatModDefinition.GetTimedModWithName("Stun", 1f, duration, StatModInfluenceType.Additional), OriginDefinition.GetStandardBehaviourOrigin(BehaviourId, Model.OwnEntity));
    }

    void HandleLifeTimeOver()
    {
        // Unsubscribing keeps the die trigger from being set more than once.
        LifetimeWatch.OnTimeIsUp -= HandleLifeTimeOver;

        BlackHoleAnimator.SetTrigger("die");
    }

    protected override void HandleEntityDropped()
    {
        base.HandleEntityDropped();

        BlackHoleAnimator.SetTrigger("spawn");
    }

    void HandleBlackHoleImpact()
    {
        Model.FireGenericEvent("BlackHoleImpact");

        foreach (var e in ColliderRelay.TrackedEntities)
        {
            StunEntity(e, LifeTime); 
        }

        // Damage repeats at AttackSpeed spacing for LifeTime seconds, and DealDamage runs on each
        // interval.
        DamageTimer.StartWithIntervals(LifeTime, AttackSpeed);
        LifetimeWatch.Start(LifeTime);
    }

    void DealDamage()
    {
        DamageHandler.DamageAllEnemyEntitiesAtLocation(Model.OwnEntity.transform.position);
    }

    public void HandleEventWithName(string eventName)
    {
        // Any other event name is only logged as a warning.
        if (eventName == BLACK_HOLE_IMPACT_ANIMATION_EVENT_NAME)
        {
            HandleBlackHoleImpact();
        } else
        {
            Debug.LogWarning(BehaviourId + ": Unhandled Animation event: " + eventName);
        }
    }
}
