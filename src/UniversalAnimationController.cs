/*
 * Translates an entity model's events into parameters and triggers on every Animator in its array.
 * It also reports states entered in MainAnimator back to the model as its AnimatorState. Setup
 * subscribes the handlers and OnDestroyBehaviour removes them, while ghost entities only get their
 * animators disabled. A new trigger first clears its opposite, and a hidden flag kept in the
 * model's generic data makes repeated hide or unhide events play once.
 */
using TrueSync;
using UnityEngine;
using System;
using System.Collections.Generic;

public class UniversalAnimationController : EntityBehaviourBase<EntityView>
{
    /// <summary>
    /// Aim angles are clamped to plus or minus this value, then scaled into the -1 to 1 range of
    /// aim_to_90.
    /// </summary>
    [SerializeField] private float maxAimAngle = 90f;
    [SerializeField] private bool logWarnings;
    [SerializeField] private Animator[] animators;
    public bool HandleShieldEvents;

    private float? _cachedNormalizedAimAngleFactor;

    /// <summary>
    /// Computed on first read only, so changing maxAimAngle afterwards has no effect. With 90, an
    /// aim of 45 degrees becomes 0.5.
    /// </summary>
    private float NormalizedAimAngleFactor
    {
        get
        {
            if (!_cachedNormalizedAimAngleFactor.HasValue)
                _cachedNormalizedAimAngleFactor = 1 / maxAimAngle;

            return _cachedNormalizedAimAngleFactor.Value;
        }
    }

    private float? _cachedNormalizedWheelAngleFactor;

    /// <summary>
    /// Wheel degrees are scaled by 1/45 without clamping, so 45 degrees gives 1 and 90 gives 2.
    /// </summary>
    private float NormalizedWheelAngleFactor
    {
        get
        {
            if (!_cachedNormalizedWheelAngleFactor.HasValue)
                _cachedNormalizedWheelAngleFactor = 1/45f;

            return _cachedNormalizedWheelAngleFactor.Value;
        }
    }

    /// <summary>
    /// These flags decide whether canAttack changes, stuns and deployment set power triggers.
    /// UseDeathAnimation decides whether removal waits for a ready_to_destroy state.
    /// </summary>
    public bool ChangePoweredStateOnCanAttackChange;
    public bool UseDeathAnimation = true;
    public bool PowerDownOnStun = true;
    public bool PowerUpOnDeploy = true;

    /// <summary>
    /// Lets each unit name its own dash triggers, which StartDash and ShowDashAlmostFinished look
    /// up by key.
    /// </summary>
    public List<TriggerNameMapping> AnimatorTriggerMappings;

    #region specific

    #region State behaviours

    /// <summary>
    /// Only this animator is searched for state behaviours, while triggers go to every entry in
    /// animators.
    /// </summary>
    public Animator MainAnimator;

    #endregion State behaviours

    #endregion specific

    #region mappings

    [Serializable]
    public struct TriggerNameMapping
    {
        public SpecificAnimatorTriggerNames Key;
        public string Value;
    }

    public enum SpecificAnimatorTriggerNames
    {
        None,
        StartDash,
        StopDash
    }

    #endregion mappings

    #region overrides

    public override string BehaviourId
    {
        get
        {
            return "UniversalAnimationController";
        }
    }

    protected override void Setup(EntityModel model, EntityView behaviourHandler)
    {
        // Ghosts return before base.Setup, so they subscribe to no model events and their
        // animators stay disabled.
        if (model.IsGhost)
        {
            foreach (Animator animator in animators)
                animator.enabled = false;

            return;
        }
        base.Setup(model, behaviourHandler);
        foreach (Animator animator in animators)
            animator.logWarnings = logWarnings;

        Model.IsAnimated = true;
        // Stays None until MainAnimator enters one of the connected states.
        Model.AnimatorState = AnimatorState.None;

        ConnectToStateBehaviours();

        // Clears shield_down at start, so the shield begins in its up state.
        if (HandleShieldEvents)
            HandleShieldRegenerated();


        // Every subscription here has a matching removal in OnDestroyBehaviour, so a new handler
        // needs both.
        Model.OnShooting += HandleShooting;
        Model.OnWeaponAngleChanged += HandleWeaponAngleChanged;
        Model.OnCurrentActionStateChanged += HandleModelStateChanged;
        Model.OnStartAttacking += HandleEntityStartsAttacking;
        Model.OnStopAttacking += HandleEntityStopsAttacking;
        Model.OnStartAttackingSpecific += HandleStartAttackingSpecific;
        Model.OnStopAttackingSpecific += HandleStopAttackingSpecific;
        Model.OnDestroyed += HandleUnitDesroyed;
        Model.OnOpenHangar += HandleOpenHangar;
        Model.OnCloseHangar += HandleCloseHangar;
        Model.OnSpecificDropCall += HandleSpecificDropCall;
        Model.OnUnitStunned += HandleUnitStunned;
        Model.OnStunFinished += HandleUnitStunOver;
        Model.OnCanAttacKStateChanged += HandleCanAttackStateChanged;
        Model.OnGenericEvent += HandleGenericEvent;
        if (HandleShieldEvents)
        {
            Model.OnShieldBroke += HandleShieldBroke;
            Model.OnShieldRegenerated += HandleShieldRegenerated;
        }
    }

    void HandleShieldBroke()
    {
        foreach (var animator in animators)
        {
            // Shield state is a bool rather than a trigger, so it holds until
            // HandleShieldRegenerated clears it.
            animator.SetBool("shield_down", true);
        }
    }

    void HandleShieldRegenerated()
    {
        foreach (var animator in animators)
        {
            animator.SetBool("shield_down", false);
        }
    }

    void HandleGenericEvent(string eventId, object value)
    {
        // Event ids not listed here fall through and are ignored.
        switch (eventId)
        {
            case "OpenSiloLeft":
                setUniversalTrigger("open_silos_left");
                break;
            case "CloseSiloLeft":
                setUniversalTrigger("close_silos_left");
                break;
            case "OpenSiloRight":
                setUniversalTrigger("open_silos_right");
                break;
            case "CloseSiloRight":
                setUniversalTrigger("close_silos_right");
                break;
            case "WheelAngleChanged":
                // The boxed value must be exactly a float; unboxing a boxed double or int throws
                // InvalidCastException.
                var angle = (float)value;
                updateWheelRotation(angle);
                break;
            case "OnDashAlmostFinished":
                ShowDashAlmostFinished();
                break;
            case "StopAttacking":
                foreach (Animator animator in animators)
                {
                    animator.ResetTrigger("attacking_on");
                }
                setUniversalTrigger("attacking_off");
                break;
            case "OnStartReversing":
                setUniversalTrigger("start_reversing");
                break;
            case "OnFinishReversing":
                setUniversalTrigger("stop_reversing");
                break;
        }
    }

    void HandleModelStateChanged(EntityActionState newState)
    {
        switch (newState)
        {
            case EntityActionState.Hide:
                Hide();
                break;
            case EntityActionState.Unhide:
                Unhide();
                break;
            // Recovering after a switch plays the same hide animation as Hide.
            case EntityActionState.RecoveringAfterSwitch:
                Hide();
                break;
            case EntityActionState.Dashing:
                StartDash();
                break;
            default:
                break;
        }
    }

    void ConnectToStateBehaviours()
    {
        // Each state id is optional. A missing behaviour is skipped, and the matching
        // AnimatorState is then never reported.
        var list = new List<AnimatorEnteredState>(MainAnimator.GetBehaviours<AnimatorEnteredState>());
        var moving = list.Find(x => x.StateId == "moving");

        if (moving != null)
            moving.OnStateEntered += HandleMoveStateEntered;

        var idle = list.Find(x => x.StateId == "idle");

        if (idle != null)
            idle.OnStateEntered += HandleIdleStateEntered;

        var hidden = list.Find(x => x.StateId == "hidden");

        if (hidden != null)
            hidden.OnStateEntered += HandleHiddenStateEntered;

        var dash = list.Find(x => x.StateId == "dash");

        if (dash != null)
            dash.OnStateEntered += HandleDashSateEntered;

        var attack = list.Find(x => x.StateId == "attack");

        if (attack != null)
            attack.OnStateEntered += HandleAtackSateEntered;

        var destruction = list.Find(x => x.StateId == "ready_to_destroy");

        // With a death animation, the model is marked not ready, so removal waits until the
        // ready_to_destroy state is entered and HandleReadyForDestroy calls Model.Remove.
        if (destruction != null && UseDeathAnimation)
        {
            Model.ReadyToBeDestroy = false;
            destruction.OnStateEntered += HandleReadyForDestroy;
        }
    }

    void setUniversalTrigger(string param)
    {
        foreach (var animator in animators)
        {
            // Each trigger first resets its opposite so a stale pending one cannot fire a
            // transition afterwards, and start_moving also clears a pending attacking_on. For
            // example, attacking_off resets attacking_on and then sets attacking_off on each
            // animator.
            if (param == "start_moving")
            { 
                animator.ResetTrigger("stop_moving");
                animator.ResetTrigger("attacking_on");
            }

            if (param == "stop_moving")
                animator.ResetTrigger("start_moving");
            else if (param == "attacking_on")
                animator.ResetTrigger("attacking_off");
            else if (param == "attacking_off")
                animator.ResetTrigger("attacking_on");

            animator.SetTrigger(param);
        }
    }

    void setUniversalInt(string integerName, int value)
    {
        foreach (var animator in animators)
        {
            animator.SetInteger(integerName, value);
        }
    }

    #endregion overrides

    public void spawn()
    {
        setUniversalTrigger("spawn");
    }

    public void powerup()
    {
        setUniversalTrigger("power_up");
    }

    public void powerdown()
    {
        setUniversalTrigger("power_down");
    }

    public void startmoving()
    {
        setUniversalTrigger("start_moving");
    }

    public void stopmoving()
    {
        setUniversalTrigger("stop_moving");
    }

    public void dead()
    {
        setUniversalTrigger("dead");
    }

    public void fire_single()
    {
        setUniversalTrigger("fire_single");
    }

    void Hide()
    {
        // The TowerIsHidden flag in the model's generic data stops a repeated Hide or Unhide from
        // replaying its trigger.
        if (!Model.GenericData.GetBool("TowerIsHidden"))
        {
            setUniversalTrigger("hide");
            Model.GenericData.SetBool("TowerIsHidden", true);
        }
    }

    void Unhide()
    {
        if (Model.GenericData.GetBool("TowerIsHidden"))
        {
            setUniversalTrigger("unhide");
            Model.GenericData.SetBool("TowerIsHidden", false);
        }
    }

    void spawnDrone()
    {
        setUniversalTrigger("spawn_drone");
    }

    void spawnDroneEnd()
    {
        setUniversalTrigger("spawn_drone_end");
    }

    void StartAttacking()
    {
        setUniversalTrigger("attacking_on");
    }

    void StopAttacking()
    {
        setUniversalTrigger("attacking_off");
    }

    public void updateAimAngle(float degrees, string lateralAngleTarget)
    {
        float clampedAngle = Mathf.Clamp(degrees, -maxAimAngle, maxAimAngle);

        foreach (Animator animator in animators)
        {
            // An empty target aims every animator; otherwise only the animator whose GameObject
            // name matches is updated. Example: -120 degrees with maxAimAngle 90 clamps to -90 and
            // writes -1.
            if (String.IsNullOrEmpty(lateralAngleTarget))
                animator.SetFloat("aim_to_90", NormalizedAimAngleFactor * clampedAngle);
            else if (animator.gameObject.name == lateralAngleTarget)
                animator.SetFloat("aim_to_90", NormalizedAimAngleFactor * clampedAngle);
        }
    }

    public void updateWheelRotation(float degrees)
    {
        foreach (Animator animator in animators)
        {
            animator.SetFloat("front_wheels", NormalizedWheelAngleFactor * degrees);
        }
    }

    #region State handling

    void HandleOpenHangar()
    {
        spawnDrone();
    }

    void HandleCloseHangar()
    {
        spawnDroneEnd();
    }

    /// <summary>
    /// Subscribed only when UseDeathAnimation is on and the ready_to_destroy state exists.
    /// </summary>
    void HandleReadyForDestroy()
    {
        Model.Remove();
    }

    void HandleMoveStateEntered()
    {
        Model.AnimatorState = AnimatorState.Moving;
    }

    void HandleIdleStateEntered()
    {
        Model.AnimatorState = AnimatorState.Idle;
    }

    void HandleHiddenStateEntered()
    {
        Model.AnimatorState = AnimatorState.Hidden;
    }

    void HandleDashSateEntered()
    {
        Model.AnimatorState = AnimatorState.Dash;
    }

    void HandleAtackSateEntered()
    {
        Model.AnimatorState = AnimatorState.Attack;
    }

    #endregion State handling

    void HandleShooting(AttackHandler attackHandler, Entity ignoredTarget)
    {
        var weaponAttackIndex = attackHandler.WeaponIndex;
        // fire_index is set before the trigger so the firing transition sees the weapon index; a
        // WeaponIndex of 1 gives fire_index 1.
        setUniversalInt("fire_index", weaponAttackIndex);
        fire_single();
    }

    void HandleEntityStartsAttacking(Entity obj)
    {
        // When the attack handler drives the animation itself, these generic start and stop events
        // are ignored. The specific events below always play.
        if (Model.AttackAnimationControlledByHandler)
            return;

        StartAttacking();
    }

    void HandleStartAttackingSpecific()
    {
        StartAttacking();
    }

    void HandleEntityStopsAttacking(Entity obj)
    {
        if (Model.AttackAnimationControlledByHandler)
            return;

        StopAttacking();
    }

    void HandleStopAttackingSpecific()
    {
        StopAttacking();
    }

    void HandleWeaponAngleChanged(AttackHandler handler, float newAngle, string lateralAngleTarget)
    {
        updateAimAngle(newAngle, lateralAngleTarget);
    }

    void HandleUnitStunned()
    {
        // A destroyed unit gets no power_down trigger from a stun.
        if (PowerDownOnStun && !Model.IsDestroyed)
            powerdown();
    }

    void HandleUnitStunOver()
    {
        if (PowerDownOnStun)
        {
            // After powering up, the trigger for the model's current action state is replayed,
            // because the stun left the animators powered down.
            powerup();
            ReturnToPreviousSate();
        }
    }

    void ReturnToPreviousSate()
    {
        switch (Model.CurrentActionState)
        {
            case EntityActionState.Moving:
                startmoving();
                break;
            case EntityActionState.Attacking:
                // Follows the same handler-controlled rule as HandleEntityStartsAttacking.
                if (Model.AttackAnimationControlledByHandler)
                    return;
                StartAttacking();
                break;
            case EntityActionState.Hide:
                Hide();
                break;
            case EntityActionState.Unhide:
                Unhide();
                break;
            case EntityActionState.Idle:
            case EntityActionState.StartMoving:
            default:
                break;
        }
    }

    void StartDash()
    {
        // If no mapping has this key, Find returns a default entry whose Value is null, and that
        // value is passed on unchanged.
        var triggerName = AnimatorTriggerMappings.Find(x => x.Key == SpecificAnimatorTriggerNames.StartDash).Value;
        setUniversalTrigger(triggerName);
    }

    void ShowDashAlmostFinished()
    {
        var triggerName = AnimatorTriggerMappings.Find(x => x.Key == SpecificAnimatorTriggerNames.StopDash).Value;
        setUniversalTrigger(triggerName);
    }

    void HandleCanAttackStateChanged(bool newState)
    {
        if (!ChangePoweredStateOnCanAttackChange)
            return;

        if (newState)
            powerup();
        else
        {
            // When the unit loses the ability to attack, power_down is set only if it is not
            // destroyed.
            if (!Model.IsDestroyed)
                powerdown();
        }
    }

    protected override void HandleEntityDeployed()
    {
        if (PowerUpOnDeploy)
            powerup();
    }

    protected override void HandleEntityDropped()
    {
        spawn();
    }

    void HandleSpecificDropCall()
    {
        foreach (Animator animator in animators)
        {
            // Disabling and re-enabling the Animator resets it to its default state, parameters
            // included, so the spawn bools are set afterwards and apply from the start.
            animator.enabled = false;
            animator.enabled = true;
            animator.SetBool("alternative_spawn", Model.GenericData.GetBool(EntityModel.GenericDataEntries.UseAlternativeSpawn));
            animator.SetBool("building_spawn", Model.GenericData.GetBool(EntityModel.GenericDataEntries.UseBuildingSpawn));
        }

        // spawn is triggered only after the spawn-variant bools are in place on every animator.
        spawn();
    }

    protected override void HandleStartMoving()
    {
        startmoving();
    }

    protected override void HandleStopMoving()
    {
        stopmoving();
    }

    protected override void HandleUnitDesroyed(Entity obj)
    {
        // A destruction event while health is above zero sets no death trigger.
        if(Model.CurrentHealth <= 0)
            dead();
    }

    protected override void OnDestroyBehaviour()
    {
        Model.OnShooting -= HandleShooting;
        Model.OnWeaponAngleChanged -= HandleWeaponAngleChanged;
        Model.OnCurrentActionStateChanged -= HandleModelStateChanged;
        Model.OnStartAttacking -= HandleEntityStartsAttacking;
        Model.OnStopAttacking -= HandleEntityStopsAttacking;
        Model.OnStartAttackingSpecific -= HandleStartAttackingSpecific;
        Model.OnStopAttackingSpecific -= HandleStopAttackingSpecific;
        Model.OnDestroyed -= HandleUnitDesroyed;
        Model.OnOpenHangar -= HandleOpenHangar;
        Model.OnCloseHangar -= HandleCloseHangar;
        Model.OnSpecificDropCall -= HandleSpecificDropCall;
        Model.OnUnitStunned -= HandleUnitStunned;
        Model.OnStunFinished -= HandleUnitStunOver;
        Model.OnCanAttacKStateChanged -= HandleCanAttackStateChanged;
        Model.OnGenericEvent -= HandleGenericEvent;
        // Shield handlers are removed even when HandleShieldEvents never added them, which C#
        // treats as a no-op.
        Model.OnShieldBroke -= HandleShieldBroke;
        Model.OnShieldRegenerated -= HandleShieldRegenerated;
    }
}
