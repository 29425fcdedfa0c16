/*
 * Spreads unit spawns over the entity's lifetime at offsets around the position it had at setup.
 * The offsets come from the config's generic JSON. A ticking SpawnUnit stat mod, added on drop,
 * triggers each spawn through the base class, and a counter advanced after each spawn selects the
 * next offset. Two indicators take turns previewing the next spawn point. The entity is killed one
 * second after the mod expires.
 */
using System.Collections.Generic;
using Zalvitia.Common;
using Stratosphere;
using MisaLio;
using MisaLio.Base;
using UnityEngine;


public class EntityControlBehaviour_TimedUnitAreaSpawn : EntityControlBehaviour_SpawnUnits
{
    public List<GameObject> SingleUnitIndicators;
    public List<Animator> SingleUnitAnimators;
    public bool UseSingleDropIndicator = true;

    private Vector2 SpellPosition;
    private float SpawnInterval;
    private int SpawnedUnitsCounter;
    private List<Vector2> SpawnLocations;

    private int IndicatorIndexToUse;

    private GameObject CurrentSingleUnitIndicator => SingleUnitIndicators[IndicatorIndexToUse];

    private Animator CurrentSingleUnitAnimator => SingleUnitAnimators[IndicatorIndexToUse];

    public override string BehaviourId
    {
        get { return "TimedUnitAreaSpawn"; }
    }

    protected override void Setup(EntityModel model, EntityController behaviourHandler)
    {
        base.Setup(model, behaviourHandler);
        Model.OnStatModSystemStatExpired += HandleStatModExpired;
        SpellPosition = Model.OwnEntity.transform.position;
        SpawnLocations = ParseSpawnLocationsFromGenericData();
        Model.GenericData.SetField<List<Vector2>>("AreaSpawnLocations", SpawnLocations);
        // Spaces the spawns evenly over the lifetime: 10 seconds and 4 locations give a 2.5-second
        // interval.
        SpawnInterval = Model.EntityConfig.LifeTime.AsFloat()/SpawnLocations.Count;
        SpawnedUnitsCounter = 0;
        IndicatorIndexToUse = 0;

        AfterSpawnDelegate = AfterUnitSpawn;
    }

    protected override Vector2 GetSpawnPosition()
    {
        // Offsets are relative to the position captured in Setup. The counter is the index of the
        // spawn about to happen.
        return SpellPosition + SpawnLocations[SpawnedUnitsCounter];
    }

    private void AfterUnitSpawn()
    {
        SpawnedUnitsCounter++;
    }

    protected override void HandleLevelCreatedEntity(Entity createdEntity)
    {
        createdEntity.Model.GenericData.SetBool(EntityModel.GenericDataEntries.UseAlternativeSpawn, true);
        createdEntity.Model.FireOnSpecificDropCall();
    }

    protected override void HandleEntityDropped()
    {
        base.HandleEntityDropped();
        // The mod ticks every SpawnInterval for the whole lifetime. Each tick reaches
        // HandleStatModTicked in the base class, which spawns only when SpawnTriggerType is
        // OnStatTick.
        StatModDefinition statMod = GetSpawnUnitSatMod(SpawnInterval);
        Model.AddStatMod(statMod, OriginDefinition.GetStandardBehaviourOrigin(BehaviourId, Model.OwnEntity));
        if (UseSingleDropIndicator)
        {
            ShowDropIndicatorAtNextSpawnPos();
        }
    }

    private StatModDefinition GetSpawnUnitSatMod(float interval)
    {
        return StatModDefinition.GetTickingModWithName("SpawnUnit", 1, Model.EntityConfig.LifeTime.AsFloat(), SpawnInterval, StatModInfluenceType.Additional);
    }

    private void HandleStatModExpired(string statName)
    {
        if (statName == "SpawnUnit")
        {
            // Killing waits one second after the ticking mod runs out.
            Invoker.InvokeAction(() => Model.Kill(), 1f);
        }
    }

    private List<Vector2> ParseSpawnLocationsFromGenericData()
    {
        SpawnPosition spawnPositions = JsonWrapper.DeserializeObject<SpawnPosition>(Model.EntityConfig.UnparsedGenericData);
        List<Vector2> deserializedList = new List<Vector2>();
        spawnPositions.SpawnPositions.ForEach(x => deserializedList.Add(x.GetVector2()));
        return deserializedList;
    }

    protected override void SpawnUnit(bool forceLocalSpawn = false)
    {
        base.SpawnUnit(forceLocalSpawn);
        // The base spawn has already advanced the counter, so the indicator previews the following
        // location. No indicator is shown after the last spawn.
        if (SpawnedUnitsCounter < SpawnLocations.Count && UseSingleDropIndicator)
        {
            ShowDropIndicatorAtNextSpawnPos();
        }
    }

    private void ShowDropIndicatorAtNextSpawnPos()
    {
        Vector2 spawnPos = GetSpawnPosDelegate();
        CurrentSingleUnitIndicator.transform.position = spawnPos;
        CurrentSingleUnitAnimator.SetTrigger("Show");
        ToggleCurrentIndicatorIndex();
    }

    private void ToggleCurrentIndicatorIndex()
    {
        // Alternates between indices 0 and 1, so both indicator lists need at least two entries.
        IndicatorIndexToUse = (IndicatorIndexToUse + 1)%2;
    }

    class SpawnPosition
    {
        public List<SpawnVector> SpawnPositions;
    }
}
