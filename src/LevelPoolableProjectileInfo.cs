/*
 * Serializable asset data that pairs each unit id string with a pool config for that unit's
 * projectile, collected in a list on a creatable asset.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Warzone;
using TrueSync;

[System.Serializable]
public class UnitToPoolableProjectileMapping
{
    public string UnitId;

    public AssetProvider.PoolableElementConfig PoolableObjectConfig;
}

[CreateAssetMenu]
public class LevelPoolableProjectileInfo : ScriptableObject
{
    public List<UnitToPoolableProjectileMapping> Configs;
}
