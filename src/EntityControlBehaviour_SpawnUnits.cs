/*
 * Spawns this entity's configured unit through a UnitSpawner. Depending on SpawnTriggerType,
 * spawns happen on deploy, on ticks of a stat named SpawnUnit, or on an animation event. The spawn
 * position and an after-spawn action go through delegates, so subclasses can change where units
 * appear and react to each spawn.
 */
using System;
using Zalvitia.Common;
using MisaLio;
using MisaLio.Helpers;
using UnityEngine;
using QL_Scripts.Ninject;


public class EntityControlBehaviour_SpawnUnits : EntityBehaviourBase<EntityController>
{
    public Transform spawnUnitPosition;
    public SpawnTriggerType SpawnTriggerType;
    public bool SpawnOnDeploy = true;
    public bool RaiseEntitySpawnedUnitEvent = true;

    protected delegate Vector2 GetSpawnDelegateDef();
    /// <summary>
    /// Bound to the virtual GetSpawnPosition in Setup, so a subclass override is what the delegate
    /// calls.
    /// </summary>
    protected GetSpawnDelegateDef GetSpawnPosDelegate;
    protected Action AfterSpawnDelegate;

    private Player PlayerBelongingTo;
    private UnitSpawner UnitSpawner;

    public override string BehaviourId
    {
        get { return "SpawnUnits"; }
    }

    protected override void Setup(EntityModel model, EntityController behaviourHandler)
    {
        base.Setup(model, behaviourHandler);

        Model.OnStatModSystemTick += HandleStatModTicked;
        PlayerBelongingTo = Level.Instance.GetPlayerForSlot(Model.PlayerSlotBelongingTo);

        UnitSpawner = new UnitSpawner();
        // The spawner calls back for the unit level and for each created entity. Each created
        // entity is marked to use the building spawn and then receives its drop call.
        UnitSpawner.Setup(Model.OwnEntity, GetSpawnUnitLevel, HandleLevelCreatedEntity);
        GetSpawnPosDelegate = GetSpawnPosition;
        AfterSpawnDelegate = null;
    }

    protected virtual void HandleLevelCreatedEntity(Entity createdEntity)
    {
        createdEntity.Model.GenericData.SetBool(EntityModel.GenericDataEntries.UseBuildingSpawn, true);
        createdEntity.Model.FireOnSpecificDropCall();
    }

    protected virtual void HandleStatModTicked(string statName, float statValue)
    {
        if (!IsEnabled)
        {
            return;
        }

        if (statName == "SpawnUnit" && SpawnTriggerType == SpawnTriggerType.OnStatTick)
        {
            SpawnUnit();
        }
    }

    public void HandleAnimationEventReceived()
    {
        if (SpawnTriggerType == SpawnTriggerType.OnAnimationEvent)
        {
            SpawnUnit();
        }
    }

    /// <summary>
    /// Each spawn runs in this order: the unit is created, the model raises its spawn event, the
    /// owning player is notified if enabled, and then the after-spawn delegate runs.
    /// </summary>
    protected virtual void SpawnUnit(bool forceLocalSpawn = false)
    {
        string unitId = Model.EntityConfig.SpawnUnitId;
        UnitSpawner.SpwanUnit(Model.PlayerSlotBelongingTo, unitId, GetSpawnPosDelegate(), forceLocalSpawn);
        Model.FireOnSpawnUnit();

        if (RaiseEntitySpawnedUnitEvent)
        {
            PlayerBelongingTo.FireOnUnitSpawnedByEntity();
        }
        ActionsExtensions.SafeInvoke(AfterSpawnDelegate);
    }

    private int GetSpawnUnitLevel()
    {
        return Model.EntityConfig.SpawnLevel;
    }

    protected virtual Vector2 GetSpawnPosition()
    {
        // The transform's position converts to a Vector2, dropping z.
        return spawnUnitPosition.position;
    }

    protected override void HandleEntityDeployed()
    {
        if (SpawnOnDeploy)
        {
            SpawnUnit();
        }
    }

    /// <summary>
    /// Stops reacting to stat ticks once the unit is destroyed. OnDestroyBehaviour unsubscribes
    /// again and tears down the spawner.
    /// </summary>
    protected override void HandleUnitDesroyed(Entity obj)
    {
        Model.OnStatModSystemTick -= HandleStatModTicked;
    }

    protected override void OnDestroyBehaviour()
    {
        Model.OnStatModSystemTick -= HandleStatModTicked;
        UnitSpawner.Destroy();
    }
}
