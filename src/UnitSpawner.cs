/*
 * Spawns units on behalf of one spawning entity and reports back the entities the level creates
 * for it. Setup must run first: it stores the level and created-entity callbacks and subscribes to
 * Level.OnEntityCreated, which Destroy undoes. Calling Setup again adds a second subscription.
 * SpwanUnit chooses between a forced local spawn, a multiplayer registration, a single-player
 * level spawn, and the integration test harness when no Level instance exists.
 */
using UnityEngine;

public class UnitSpawner
{

#region delegates

    public delegate int GetSpawnLevel();
    public delegate void OnCreatedByLevel(Entity createdEntity);

#endregion

    #region methods

    public void Setup(Entity spawningEntity,  GetSpawnLevel getLevelDel, OnCreatedByLevel createdByLevelDel = null )
    {
        GetSpawnLevelDelegate = getLevelDel;
        OnCreatedByLevelDelegate = createdByLevelDel;
        SpawningEntity = spawningEntity;

        Level.Instance.OnEntityCreated += HandleLevelCreatedEntity;
    }

    public void SpwanUnit(PlayerSlot slotToSpawnFor, string entityId, Vector3 spawnPos, bool forceLocalSpawn = false)
    {
        // Read on every call, so the level can change between spawns; the integration test path
        // does not use it.
        int currentLevel = GetSpawnLevelDelegate();

        if (forceLocalSpawn)
        {
            Level.Instance.AddEntitiesForPlayerAtPos(entityId, slotToSpawnFor, spawnPos, currentLevel, false, -1, SpawningEntity.photonView.viewID, false, -1, true, forceLocalSpawn);
            return;
        }

        if (GameManager.IsMultiplayer)
        {
            // In multiplayer, only the client whose local faction matches the slot registers the
            // spawn; for other slots this call does nothing.
            if (GameManager.Instance.LocalPlayerFaction == slotToSpawnFor)
            {
                Level.Instance.RegisterUnitSpawn(entityId, spawnPos, currentLevel, 0, SpawningEntity, false);
            }
        }
        else
        {
            //IntegrationTest
            if (Level.Instance == null)
            {
                EntityIntegrationTest.Instance.SpawnUnit(entityId, slotToSpawnFor, spawnPos);
            }
            else //SingelPlayer
            {
                Level.Instance.AddEntitiesForPlayerAtPos(entityId, slotToSpawnFor, spawnPos, currentLevel, false, -1, SpawningEntity.photonView.viewID, false, -1, true, false);
            }
        }
    }

    void HandleLevelCreatedEntity(Entity createdEntity, Entity masterEntity)
    {
        // Forwards only entities whose master is this spawner's entity, and only when a callback
        // was supplied.
        if (OnCreatedByLevelDelegate == null || SpawningEntity != masterEntity)
            return;

        OnCreatedByLevelDelegate(createdEntity);
    }

    public void Destroy()
    {
        Level.Instance.OnEntityCreated -= HandleLevelCreatedEntity;
    }

    #endregion

#region fields

    GetSpawnLevel GetSpawnLevelDelegate;
    OnCreatedByLevel OnCreatedByLevelDelegate;

    Entity SpawningEntity;

#endregion
}
