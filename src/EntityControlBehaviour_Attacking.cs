/*
 * Drives the entity's attack handlers and decides when attacking is switched on. The activation
 * type for the current game mode decides whether the entity can attack from the start, or only
 * after taking damage, after its player loses a base tower, or after either; IsActivated mirrors
 * into Model.CanAttack. Separately, each handler's AttackingAllowed flag is toggled: primary
 * handlers follow the action state, secondary ones are allowed on deployment, and all are cut off
 * on destruction and restored on revival, changing only handlers whose side filter contains the
 * entity's slot. Each update ticks every handler while the behaviour is enabled, activated and the
 * entity is not stunned.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EntityControlBehaviour_Attacking : EntityBehaviourBase<EntityController>
{
    private const string LOG_TAG = "EntityControlBehaviour_Attacking";

    public override string BehaviourId
    {
        get
        {
            return EntityControlBehaviourIDs.ATTACKING;
        }
    }

    public List<GameModeToActivationTypeMapping> ActivationTypePerGameMode;
    private bool _isActivated;
    private bool IsActivated
    {
        get
        {
            return _isActivated;
        }
        set
        {
            _isActivated = value;
            // Writing the flag also sets Model.CanAttack, so the two always hold the same value.
            Model.CanAttack = _isActivated;
        }
    }

    private bool HandlersAllowedToAttack;

    private AttackActivationType TypeForCurrentMode
    {
        get
        {
            // Picks the mapping whose game mode matches the current match config.
            return ActivationTypePerGameMode.Find(x => x.GameMode == GameManager.Instance.CurrentMatchConfig.GameMode).ActivationType;
        }
    }

    private Player PlayerBelongingTo;

    #region Setup

    protected override void Setup(EntityModel model, EntityController behaviourHandler)
    {
        base.Setup(model, behaviourHandler);

        ConnectEvents();

        // Only the Always type activates at setup; the others wait for the events subscribed
        // below.
        IsActivated = TypeForCurrentMode == AttackActivationType.Always;

        // With no handlers, setup stops here after the action-state event is connected, so the
        // damage, tower, destroy and revive events stay unsubscribed.
        if (Model.AttackHandlers == null || Model.AttackHandlers.Count == 0)
        {
            Debug.LogError("EntityControlBehaviour_Attacking: No attack handlers defined for attack behaviour!");
            return;
        }

        HandlersAllowedToAttack = false;

        PlayerBelongingTo = Level.Instance.GetPlayerForSlot(Model.PlayerSlotBelongingTo);

        foreach (AttackHandler attackHandler in Model.AttackHandlers)
        {
            WeaponConfig attackConf = GetConfigForAttack(attackHandler.WeaponType);
            attackHandler.Setup(attackConf, Model);
        }

        // Every handler starts disallowed; primaries are allowed on entering the Attacking state,
        // secondaries on deployment.
        SetAttackHandlerState(HandlersAllowedToAttack);

        if (TypeForCurrentMode == AttackActivationType.OnDamageTaken || TypeForCurrentMode == AttackActivationType.DamageTakenOrTowerDestroyed)
        {
            // Both this handler and the tower handler unsubscribe themselves on first call, so
            // activation happens once.
            Model.OnEntityDamaged += HandleEntityDamaged;
        }

        if(TypeForCurrentMode == AttackActivationType.OnBaseTurretDestroyed || TypeForCurrentMode == AttackActivationType.DamageTakenOrTowerDestroyed)
        {
            PlayerBelongingTo.OnBaseTowerDestroyed += HandleTowerDestroyed;
        }

        Model.OnDestroyed += HandleEntityDestroyed;
        Model.OnRevive += HandleEntityRevived;
    }

    private void HandleTowerDestroyed(PlayerSlot ignoredSlot, float ignoredTowerCount)
    {
        PlayerBelongingTo.OnBaseTowerDestroyed -= HandleTowerDestroyed;
        IsActivated = true;
    }

    private void HandleEntityRevived()
    {
        // HandleEntityDestroyed unsubscribed itself, so it is added again here; revival allows
        // every handler whose side filter matches.
        Model.OnDestroyed += HandleEntityDestroyed;
        SetAttackHandlerState(true);
    }

    private void HandleEntityDestroyed(Entity obj)
    {
        Model.OnDestroyed -= HandleEntityDestroyed;
        HandlersAllowedToAttack = false;
        SetAttackHandlerState(false);
    }

    private void HandleEntityDamaged(Entity ignoredEntity, float value, bool selfDamage)
    {
        Model.OnEntityDamaged -= HandleEntityDamaged;
        IsActivated  = true;
    }

    private void ConnectEvents()
    {
        Model.OnCurrentActionStateChanged += HandleEntityActionStateChanged;
    }

    private void HandleEntityActionStateChanged(EntityActionState newState)
    {
        if (!IsEnabled) { return; }

        switch (newState)
        {
            case EntityActionState.Attacking:
                {
                    HandleStartAttacking();
                    break;
                }
            default:
                {
                    // Any state other than Attacking disallows the primary handlers.
                    HandleStopAttacking();
                    break;
                }
        }
    }

    public WeaponConfig GetConfigForAttack(WeaponType weaponType)
    {
        return Model.EntityConfig.WeaponConfigs[weaponType];
    }

    #endregion

    #region Update

    protected override void UpdateBehaviour()
    {
        if (!IsEnabled || Model.IsStunned || !IsActivated) { return;  }

        UpdateAttackHandlers();
    }

    #endregion

    #region Event Handling

    private void HandleStartAttacking()
    {
        SetPrimaryAttackHandlersAllowedToAttackState(true);
    }

    private void HandleStopAttacking()
    {
        SetPrimaryAttackHandlersAllowedToAttackState(false);
    }

    #endregion

    #region AttackHandlers

    private void SetPrimaryAttackHandlersAllowedToAttackState(bool newState)
    {
        SetAttackHandlerState(newState, WeaponType.Primary);
    }

    private void SetAttackHandlerState(bool newState, WeaponType handlerFilter = WeaponType.None)
    {
        if (handlerFilter == WeaponType.None || handlerFilter == WeaponType.Primary)
        {
            // HandlersAllowedToAttack follows only calls for all handlers or for primaries;
            // secondary-only calls leave it unchanged.
            HandlersAllowedToAttack = newState;
        }

        List<AttackHandler> attackHandlers = Model.AttackHandlers;

        // With None every handler is affected; otherwise only those with the given weapon type.
        if (handlerFilter != WeaponType.None)
        {
            attackHandlers = Model.AttackHandlers.FindAll(x => x.WeaponType == handlerFilter);
        }

        foreach (AttackHandler attackHandler in attackHandlers)
        {
            // Handlers whose side filter does not contain the entity's slot keep their current
            // flag.
            if (attackHandler.AttackConfig.PlayerSideFilter.Contains(Model.PlayerSlotBelongingTo))
            {
                attackHandler.AttackingAllowed = newState;
            }
        }
    }

    private void UpdateAttackHandlers()
    {
        if (!IsEnabled) { return; }

        foreach(AttackHandler attackHandler in Model.AttackHandlers)
        {
            attackHandler.UpdateAttack();
        }
    }

    #endregion

    #region Implementation

    protected override void BehaviourEnabled()
    {
    }

    protected override void HandleEntityDeployed()
    {
        // Secondary weapons are allowed at deployment, independent of the action state that
        // controls primaries.
        SetAttackHandlerState(true, WeaponType.Secondary);
    }

    protected override void OnDestroyBehaviour()
    {
        Model.OnDestroyed -= HandleEntityDestroyed;
        Model.OnEntityDamaged -= HandleEntityDamaged;

        Model.OnCurrentActionStateChanged -= HandleEntityActionStateChanged;

        if(PlayerBelongingTo != null)
        {
            PlayerBelongingTo.OnBaseTowerDestroyed -= HandleTowerDestroyed;
        }

        // Every matching handler is disallowed after the events are removed.
        SetAttackHandlerState(false);
    }

    #endregion

}
