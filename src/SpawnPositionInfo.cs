/*
 * Spawn-point data: lane, spawn type, dropzone, and readiness once its last building is gone.
 */
using UnityEngine;

public class SpawnPositionInfo : MonoBehaviour
{
    public Lane lane;
    public UnitSpawnType type;
    public Dropzone dropzone;
    public Entity lastSpawnedBuildingEntity;
    public bool readyToSpawn => lastSpawnedBuildingEntity == null;
}
