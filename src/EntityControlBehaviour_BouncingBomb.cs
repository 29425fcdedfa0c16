/*
 * Handles a bouncing bomb's damage through events fired on its model. Reaching the final
 * destination deals one explosion hit. Each ground hit deals damage at once and starts its own
 * stopwatch, which repeats damage at that spot every AttackSpeed seconds for the entity's
 * LifeTime. The entity kills itself only after EffectCount of those stopwatches have finished and
 * the visuals-finished event has also arrived.
 */
using UnityEngine;
using Warzone.Systems;

public class EntityControlBehaviour_BouncingBomb : EntityBehaviourBase<EntityController> {
    public override string BehaviourId { get { return "BouncingBombViewController"; } }

    [SerializeField]
    private System.Collections.Generic.List<float> ImpactSizes = new System.Collections.Generic.List<float>() { 1.25f, 1.25f, 1.75f };

    [SerializeField]
    private int EffectCount = 3;

    public struct DotEffectTimer {
        public Vector2 DotPos;
        public Stopwatch Timer;
    }

    WeaponEffectDefinition ExplosionEffectDef;
    WeaponEffectDefinition DotEffectDef;

    AreaDamageHandler ExplosionDDHandler;
    AreaDamageHandler DotDDHandler;

    System.Collections.Generic.List<DotEffectTimer> EffectTimers;
    int FinishedEffectTimers;
    bool AllEffectsFinished;
    bool AllVisualEffectsFinished;

    protected override void Setup(EntityModel model, EntityController behaviourHandler) {
        base.Setup(model, behaviourHandler);

        Model.OnGenericEvent += HandleGenericEvent;

        ExplosionEffectDef = Model.EntityConfig.SpellConfig.WeaponEffectDefinition;
        // The explosion definition is given a new, empty StatModDefinition.
        ExplosionEffectDef.StatMod = new StatModDefinition();

        DotEffectDef = Model.EntityConfig.SpellConfig.WeaponEffectDefinition;
        // Ground-hit damage uses only the stat mod's effect damage.
        DotEffectDef.OnlyUseStatModEffectDamage = true;

        Entity entity = Model.OwnEntity;
        PlayerSlot ownPlayerSlot = Model.PlayerSlotBelongingTo;
        PlayerSlot enemyPlayerSlot = Player.GetEnemySlotForSlot(Model.PlayerSlotBelongingTo);

        ExplosionDDHandler = new AreaDamageHandler();
        ExplosionDDHandler.Setup(entity, ownPlayerSlot, enemyPlayerSlot, ExplosionEffectDef);

        DotDDHandler = new AreaDamageHandler();
        DotDDHandler.Setup(entity, ownPlayerSlot, enemyPlayerSlot, DotEffectDef);

        EffectTimers = new System.Collections.Generic.List<DotEffectTimer>();
        FinishedEffectTimers = 0;

        AllEffectsFinished = false;
        AllVisualEffectsFinished = false;
    }

    void HandleGenericEvent(string eventName, object eventParameter) {
        if (eventName == "OnBouncingBombReachedFinalDestination") {
            // The parameter is unboxed as a Vector3; an event carrying any other type throws
            // InvalidCastException.
            HandleFinalDestinationReached((Vector3)eventParameter);
        }
        else if (eventName == "OnBouncingBombHitGround") {
            HandleBombHitGround((Vector3)eventParameter);
        }
        else if (eventName == "OnBouncingBombEffectsFinished") {
            AllVisualEffectsFinished = true;
        }
    }

    private void HandleFinalDestinationReached(Vector3 explosionPos) {

        ExplosionDDHandler.DealDamage(DealDamageConfig.GetSimpleConfig(explosionPos));
        
    }

    private void HandleBombHitGround(Vector3 dotPos) {
        DotEffectTimer newDotTimer = new DotEffectTimer() {
            DotPos = dotPos,
            Timer = new Stopwatch()
        };
        newDotTimer.Timer.StartWithIntervals(Model.EntityConfig.LifeTime.AsFloat(), Model.EntityConfig.SpellConfig.AttackSpeed.AsFloat());
        // The anonymous delegate captures this hit's struct, so each interval damages the position
        // where that bounce landed.
        newDotTimer.Timer.OnIntervalReached += delegate { HandleDotTimerIntervalReached(newDotTimer); };
        // Every timer feeds the same counter, whatever order the timers finish in.
        newDotTimer.Timer.OnTimeIsUp += HandleDotTimerFinished;


        EffectTimers.Add(newDotTimer);

        // The first tick lands right on impact, before any interval.
        DealDotDamageAtPos(newDotTimer.DotPos);
    }

    private void HandleDotTimerIntervalReached(DotEffectTimer timer) {
        DealDotDamageAtPos(timer.DotPos);
    }

    private void DealDotDamageAtPos(Vector3 pos) {
        DotDDHandler.DealDamage(DealDamageConfig.GetSimpleConfig(pos));
    }

    private void HandleDotTimerFinished() {
        FinishedEffectTimers++;

        if (FinishedEffectTimers >= EffectCount) {
            AllEffectsFinished = true;
        }
    }

    protected override void UpdateBehaviour() {
        base.UpdateBehaviour();

        // The list is never cleared, so timers from every earlier hit keep being updated each
        // frame.
        foreach (var timer in EffectTimers) {
            timer.Timer.UpdateTime();
        }

        // Both conditions are needed: the damage timers alone don't remove the bomb while its
        // visuals are still playing.
        if (AllEffectsFinished && AllVisualEffectsFinished) {
            Model.Kill();
        }
    }

    protected override void OnDestroyBehaviour() {
        base.OnDestroyBehaviour();

        Model.OnGenericEvent -= HandleGenericEvent;
    }
}
