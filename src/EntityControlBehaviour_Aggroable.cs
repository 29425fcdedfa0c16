/*
 * Chooses which nearby entity this unit aggroes and moves toward. Two ranges are registered with
 * the model's range handler: the aggro range fills EntitiesInRange with entities whose unit type
 * matches the configured aggro types, and an optional minimum range fills EntitiesInMinRange.
 * UpdateTargetList filters in-range entities through the primary weapon config, drops those inside
 * the minimum range and sorts the rest by distance, so the first entry is the current target.
 * UpdateModelAggroTarget copies that target to the model's aggro and move targets, while
 * non-master multiplayer clients follow the aggro target already on the model.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EntityControlBehaviour_Aggroable : EntityBehaviourBase<EntityController>
{

    private const string LOG_TAG = "EntityBehaviour_Aggroable";

    public override string BehaviourId
    {
        get
        {
            return EntityControlBehaviourIDs.AGGROABLE;
        }
    }

    public List<Entity> EntitiesInRange;
    public List<Entity> EntitiesInMinRange;
    public List<Entity> TargetedEntities;


    public bool HasAggroStatMod;
    private bool AggroStatModApplied;
    /// <summary>
    /// Indexes EntityConfig.StatModEffects and is read only when HasAggroStatMod is true, so in
    /// that case it must point at a valid entry.
    /// </summary>
    public int AggroStatModIndex = -1;

    #region Getter

    private WeaponTargetType TrackedTargetsType
    {
        get
        {
            return Model.EntityConfig.WeaponTargetType;
        }
    }

    private Entity CurrentlyTargetedEntity
    {
        get
        {
            // The list is sorted nearest first, so index 0 is the closest eligible target; an
            // empty list means no target.
            if (TargetedEntities != null && TargetedEntities.Count > 0)
            {
                return TargetedEntities[0];
            }

            return null;
        }
    }

    private UnitType AggroTypes
    {
        get
        {
            return Model.EntityConfig.AggroTypes;
        }
    }

    #endregion

    #region Setup

    protected override void Setup(EntityModel model, EntityController controller)
    {
        base.Setup(model, controller);

        TargetedEntities = new List<Entity>();
        EntitiesInMinRange = new List<Entity>();
        EntitiesInRange = new List<Entity>();

        Model.OnCurrentActionStateChanged += HandleCurrentActionStateChanged;
        Model.OnUnitStunned += HandleUnitStunned;

        // Enter and leave callbacks keep EntitiesInRange in step with the aggro range.
        Model.RangeHandler.RegisterRange(Model.EntityConfig.AggroRange, (addedEntity) => { HandleEntityEnteredRange(addedEntity); }, (removedEntity) => { HandleEntityLeftRange(removedEntity); });

        if (Model.EntityConfig.HasAggroMinRange)
        {
            Model.RangeHandler.RegisterRange(Model.EntityConfig.AggroMinRange, (entityEnteringMinRange) => { HandleEntityEnteredMinRange(entityEnteringMinRange); },
                                             (entityLeavingMinRange) => { HandleEntityLeftMinRange(entityLeavingMinRange); });
        }
    }

    private void HandleEntityEnteredMinRange(Entity entityEnteringMinRange)
    {
        // The duplicate check stops a second OnDestroyed subscription for the same entity.
        if (EntitiesInMinRange.Contains(entityEnteringMinRange))
        {
            return;
        }

        EntitiesInMinRange.Add(entityEnteringMinRange);

        // A destroyed entity is treated as leaving the minimum range, so it can become targetable
        // again when the list is rebuilt.
        entityEnteringMinRange.Model.OnDestroyed += HandleEntityInMinRangeDestroyed;

        UpdateTargetList();
        UpdateModelAggroTarget();
    }

    private void HandleEntityInMinRangeDestroyed(Entity destroyedEntity)
    {
        // The handler unsubscribes itself before removal so no subscription is left on the
        // destroyed model.
        destroyedEntity.Model.OnDestroyed -= HandleEntityInMinRangeDestroyed;
        HandleEntityLeftMinRange(destroyedEntity);
    }

    private void HandleEntityLeftMinRange(Entity entityLeavingMinRange)
    {
        EntitiesInMinRange.Remove(entityLeavingMinRange);

        UpdateTargetList();
        UpdateModelAggroTarget();
    }

    private void HandleUnitStunned()
    {
        // A stun only rebuilds the list; the model's targets are updated by the next call to
        // UpdateModelAggroTarget.
        UpdateTargetList();
    }

    private void HandleCurrentActionStateChanged(EntityActionState newState)
    {

        if (!IsEnabled)
        {
            return;
        }

        switch (newState)
        {

            // Idle and every state other than Moving leave the targets as they are.
            case EntityActionState.Idle:
                {
                    break;
                }

            case EntityActionState.Moving:
                {
                    StartMoving();
                    break;
                }


        }
    }

    private void HandleEntityEnteredRange(Entity addedEntity)
    {
        // Bitwise flag test: an entity whose unit type shares no flag with AggroTypes gives 0 and
        // is never tracked.
        if ((addedEntity.Model.EntityConfig.UnitType & AggroTypes) == 0) { return; }
        AddToEntityToTrackList(addedEntity);
    }

    private void AddToEntityToTrackList(Entity addedEntity)
    {
        if (EntitiesInRange.Contains(addedEntity))
        {
            return;
        }

        EntitiesInRange.Add(addedEntity);

        addedEntity.Model.OnDestroyed += HandleEntityInRangeKilled;
        // Health changes are watched only when the primary attack heals, so a healer can drop a
        // target once it is at full health.
        if (Model.PrimaryWeaponAttackHandler != null && Model.PrimaryWeaponAttackHandler.AttackConfig.WeaponEffectDefinition.WeaponEffectType == WeaponEffectType.HealDamage)
        {
            addedEntity.Model.OnCurrentHealthUpdated += HandleTrackedEntityHealthChanged;
        }
        UpdateTargetList();
    }

    private void HandleTrackedEntityHealthChanged(Entity entity, float oldValue, float newValue, bool selfDamage)
    {
        var weaponConfig = Model.EntityConfig.WeaponConfigs.GetValueOrNull<WeaponType, WeaponConfig>(WeaponType.Primary);
        if (weaponConfig != null && weaponConfig.WeaponEffectDefinition.WeaponEffectType == WeaponEffectType.HealDamage)
        {
            // With no target or a fully healed one, the aggro target is cleared and a new one is
            // picked from the rebuilt list.
            if (CurrentlyTargetedEntity == null || CurrentlyTargetedEntity.Model.HasMaxHealth)
            {
                Model.CurrentAggroTarget = null;
                UpdateTargetList();
                UpdateModelAggroTarget();
            }
        }
    }

    private void HandleEntityLeftRange(Entity removedEntity)
    {
        RemoveEntityFromTrackList(removedEntity);
    }

    private void RemoveEntityFromTrackList(Entity removedEntity)
    {
        removedEntity.Model.OnDestroyed -= HandleEntityInRangeKilled;
        removedEntity.Model.OnCurrentHealthUpdated -= HandleTrackedEntityHealthChanged;

        EntitiesInRange.Remove(removedEntity);

        UpdateTargetList();
        UpdateModelAggroTarget();
    }

    private void UpdateTargetList()
    {
        // Range callbacks can run when Model is null; returning early leaves the previous list in
        // place.
        if (Model == null) { return; }

        WeaponConfig attackConf = Model.EntityConfig.WeaponConfigs.GetValueOrNull<WeaponType, WeaponConfig>(WeaponType.Primary);

        List<Entity> targetEntities = WeaponConfig.GetWeaponTargetEntitiesFromListForEntity(EntitiesInRange, Model.OwnEntity, attackConf);

        // Entities in the minimum range are removed: with A, B and C in range and B in the minimum
        // range, [A, C] remains before sorting.
        EntitiesInMinRange.ForEach(x => { if (targetEntities.Contains(x)) { targetEntities.Remove(x); } });

        targetEntities.SortEntityListByShortestDistanceToTarget(Model.OwnEntity);

        // The reference is replaced, not filled in place, so the old list object is never changed
        // here.
        TargetedEntities = targetEntities;
    }

    private void HandleEntityInRangeKilled(Entity entity)
    {
        // The aggro target is cleared whenever any tracked entity dies, even if it was not the
        // current target.
        Model.CurrentAggroTarget = null;

        if (entity == null || entity.Model == null)
        {
            UnityEngine.Debug.LogError("Aggroable -> HandleEntityInRangeKilled: entity is null: " + (entity == null));
            if (entity != null) UnityEngine.Debug.LogError("and model is null: " + (entity.Model == null));
            return;
        }
        // RemoveEntityFromTrackList removes these handlers again; removing a handler that is no
        // longer subscribed has no effect on a C# event.
        entity.Model.OnDestroyed -= HandleEntityInRangeKilled;
        entity.Model.OnCurrentHealthUpdated -= HandleTrackedEntityHealthChanged;
        RemoveEntityFromTrackList(entity);
    }

    private Entity GetEntityFromCollider(Collider2D collider)
    {
        return collider.gameObject.GetComponent<Entity>();
    }

    #endregion

    #region Update

    protected override void UpdateBehaviour()
    {
        // Non-master clients do not rebuild targets; they follow the aggro target already set on
        // the model and keep the stat mod in step.
        if(GameManager.IsMultiplayer && !PhotonNetwork.isMasterClient)
        {
            UpdateModelAggroTarget();
            UpdateAggroStatMod();
            return;
        }

        UpdateAggroStatMod();

        // On the master, nothing is written while there is no target, so clearing depends on the
        // range and death handlers.
        if (!IsEnabled || CurrentlyTargetedEntity == null)
        {
            return;
        }

        UpdateModelAggroTarget();
    }

    private void UpdateAggroStatMod()
    {
        if(!HasAggroStatMod)
        {
            return;
        }

        if(CurrentlyTargetedEntity != null)
        {
            // The flag makes the mod apply once per acquired target instead of every frame; it is
            // removed when the target is lost.
            if(!AggroStatModApplied)
            { 
                Model.AddStatMod(Model.EntityConfig.StatModEffects[AggroStatModIndex], OriginDefinition.GetStandardBehaviourOrigin(EntityControlBehaviourIDs.AGGROABLE, Model.OwnEntity));
                AggroStatModApplied = true;
            }
        }
        else
        {
            if(AggroStatModApplied)
            {
                Model.RemoveStatMod(Model.EntityConfig.StatModEffects[AggroStatModIndex]);
                AggroStatModApplied = false;
            }
        }
    }

    private void UpdateModelAggroTarget()
    {
        if(GameManager.IsMultiplayer && !PhotonNetwork.isMasterClient)
        {
            if(Model.CurrentAggroTarget != null)
            {
                // Only the move target is set here; the aggro target itself comes from elsewhere
                // on these clients.
                Model.CurrentMoveTarget = Model.CurrentAggroTarget.gameObject;
            }
            return;
        }

        Model.CurrentAggroTarget = CurrentlyTargetedEntity;

        // The aggro target is always written, but the move target only while the behaviour is
        // enabled.
        if (IsEnabled)
        {
            Model.CurrentMoveTarget = CurrentlyTargetedEntity != null ? CurrentlyTargetedEntity.gameObject : null;
        }
    }

    #endregion

    #region Abstract 

    protected override void BehaviourEnabled()
    {
        StartMoving();
    }

    protected override void BehaviourDisabled()
    {
        StopMoving();
    }

    private void StartMoving()
    {
        if (CurrentlyTargetedEntity == null) { return; }

        Model.CurrentAggroTarget = CurrentlyTargetedEntity;
        Model.CurrentMoveTarget  = CurrentlyTargetedEntity.gameObject;
    }

    private void StopMoving()
    {
        // Clearing the list makes CurrentlyTargetedEntity null until UpdateTargetList runs again.
        TargetedEntities.Clear();

        Model.CurrentAggroTarget = null;
        Model.CurrentMoveTarget = null;
    }

    protected override void OnDestroyBehaviour()
    {
        if(Model != null)
        { 
            Model.OnCurrentActionStateChanged -= HandleCurrentActionStateChanged;
            Model.OnUnitStunned -= HandleUnitStunned;
        }

        // Subscriptions on tracked entities are removed, skipping entries that are null or have no
        // model.
        foreach(Entity aggroableEntity in EntitiesInRange)
        {
            if(aggroableEntity != null && aggroableEntity.Model != null) 
            { 
                aggroableEntity.Model.OnDestroyed -= HandleEntityInRangeKilled;
                aggroableEntity.Model.OnCurrentHealthUpdated -= HandleTrackedEntityHealthChanged;
            }
        }

        foreach(Entity entityInMinRange in EntitiesInMinRange)
        {
            if (entityInMinRange != null && entityInMinRange.Model != null)
            {
                entityInMinRange.Model.OnDestroyed -= HandleEntityInMinRangeDestroyed;
                entityInMinRange.Model.OnCurrentHealthUpdated -= HandleTrackedEntityHealthChanged;
            }
        }
    }

    /// <summary>
    /// On this entity's own destruction, the state-change handler and the in-range entities'
    /// handlers are unsubscribed.
    /// </summary>
    protected override void HandleUnitDesroyed(Entity thisEntity)
    {
        if(Model != null)
        {
            Model.OnCurrentActionStateChanged -= HandleCurrentActionStateChanged;
        }

        foreach (Entity aggroableEntity in EntitiesInRange)
        {
            if (aggroableEntity != null && aggroableEntity.Model != null)
            {
                aggroableEntity.Model.OnDestroyed -= HandleEntityInRangeKilled;
                aggroableEntity.Model.OnCurrentHealthUpdated -= HandleTrackedEntityHealthChanged;
            }
        }
    }


    #endregion

}
