/*
 * Unit and card definition row. Several string fields hold lists that are parsed through
 * baseData's GetListFromValue. Level-scaled stats come from GetLevelSpecificValue. The
 * "ForLocalPlayer" members read the level or skin from the card collection in
 * GlobalAppData.instance.playerProfile.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class unitData : baseData
{
    public unitData()
    {
    }

    public bool bActive { get; set; }
    public string name { get; set; }
    public string desc { get; set; }
	public string skinIDs { get; set; }
	public string prefabIDs { get; set; }
    public string unitType { get; set; }
    public string entityType { get; set; }
    public string cardType { get; set; }
    public int count { get; set; }
    public float deployTime { get; set; }
    public int cost { get; set; }
    public float moveSpeed { get; set; }
    public int maxHealth { get; set; }
    public int maxShield { get; set; }
    public float shieldRegenSpeed { get; set; }
    public float shieldRegenWaitTime { get; set; }
    public string shieldType { get; set; }
    public float shieldArc { get; set; }
    public float lifetime { get; set; }
    public string attacks { get; set; }
    public int rarity { get; set; }
    public string statModEffects { get; set; }
    public string statModRange { get; set; }
    public int aggroRange { get; set; }
    public string weaponTargetType { get; set; }
    public float stopAtRange { get; set; }
    public float weight { get; set; }
    public int arena { get; set; }
    public string spawnUnitId { get; set; }
    public int spawnLevel { get; set; }
    public int maxMinions { get; set; }
    public string AIInfo { get; set; }
    public bool bComingSoon { get; set; }
    public string genericData { get; set; }
    public float size { get; set; }
    public string generalName { get; set; }
    public string onDeathUnitSpawnID { get; set; }
    public string onDeathDamageIDs { get; set; }
    public float OnDeathDamageDelay { get; set; }
    public bool bIncreaseDeathDamageOverLifetime { get; set; }
    public float deathDamageIncreaseTime { get; set; }
    public string inHandAbility { get; set; }

	public List<string> GetSkinIDsAsList()
	{
		return GetListFromValue<string>(skinIDs);
	}

	public List<string> GetPrefabIDsAsList()
	{
		return GetListFromValue<string>(prefabIDs);
	}

	/// <summary>
	/// A list with one entry returns that entry for any index, and an empty list throws. An index
	/// past the end falls back to 0: three skins and index 5 give skins[0]. A negative index
	/// throws.
	/// </summary>
	public string GetSkinForIndex( int index )
	{
		List<string> skins = GetSkinIDsAsList();
		if ( skins.Count <= 1 )
		{
			return skins[ 0 ];
		}

		if ( index >= skins.Count )
		{
			index = 0;
		}
		return skins[ index ];
	}

	/// <summary>
	/// Same fallback rules as GetSkinForIndex, but for the prefab ID list.
	/// </summary>
	public string GetPrefabSkinForIndex(int index)
	{
		List<string> skins = GetPrefabIDsAsList();
		if (skins.Count <= 1)
		{
			return skins[0];
		}

		if (index >= skins.Count)
		{
			index = 0;
		}
		return skins[index];
	}

	/// <summary>
	/// An unknown skin ID maps to index 0, the default skin.
	/// </summary>
	public int GetIndexForSkinId( string skinId )
	{
		int index = GetSkinIDsAsList().IndexOf( skinId );
		return ( index == -1 ) ? 0 : index;
	}

	/// <summary>
	/// Uses the skinIndex stored for this card in the local collection, or 0 if the card isn't
	/// there. That index is applied to the prefab list, and an index past the end is logged and
	/// replaced by 0.
	/// </summary>
	public string ActivePrefabSkinForLocalPlayer
	{
		get
		{
			int usedSkin = 0;

			if ( GlobalAppData.instance.playerProfile.cardCollection.ContainsKey( uniqueID ) )
			{
				usedSkin = GlobalAppData.instance.playerProfile.cardCollection[ uniqueID ].skinIndex;
			}

			List<string> skinIds = GetPrefabIDsAsList();

			if ( usedSkin >= skinIds.Count )
			{
				Debug.LogError( "There is no skin defined for index." );
				usedSkin = 0;
			}

			return skinIds[ usedSkin ];
		}
	}

	/// <summary>
	/// Both default getters return the first list entry and throw on an empty list.
	/// </summary>
	public string DefaultSkin
	{
		get
		{
			List<string> skinIds = GetSkinIDsAsList();
			return skinIds[ 0 ] ;
		}
	}

	public string DefaultPrefabSkin
	{
		get
		{
			List<string> skinIds = GetPrefabIDsAsList();
			return skinIds[0];
		}
	}

    public int TotalMaxHealthForLocalPlayer {
        get {
            // Runs before the collection indexer, which throws KeyNotFoundException if the card is
            // still missing.
            GlobalAppData.instance.playerProfile.TestIfCardWithIdIsInCardCollection(this.uniqueID);
            int level = GlobalAppData.instance.playerProfile.cardCollection [this.uniqueID].level;
            // The (int) cast truncates the scaled value. This call passes false as the fourth
            // argument, while TotalMaxHealth(level) passes true.
            var total = (int)this.GetLevelSpecificValue (maxHealth, level, 0.5f, 1.1f, false, LevelIncreaseType.Power);

            return total;
        }
    }

    public int TotalMaxHealth(int level)
    {
        return (int)this.GetLevelSpecificValue(maxHealth, level, 0.5f, 1.1f, true, LevelIncreaseType.Power);
    }

    public int TotalMaxShield(int level)
    {
        return (int)this.GetLevelSpecificValue(maxShield, level, 0.5f, 1.1f, true, LevelIncreaseType.Power);
    }

    public int TotalSpanwLevelForLocalPlayer {
        get {
            GlobalAppData.instance.playerProfile.TestIfCardWithIdIsInCardCollection(this.uniqueID);
            int level = GlobalAppData.instance.playerProfile.cardCollection [this.uniqueID].level;

            return TotalSpawnLevel (level);
        }
    }

    public int TotalSpawnLevel(int level)
    {
        // A spawnLevel of 0 stays 0 and is not scaled.
        if (spawnLevel == 0) return 0;

        return (int)this.GetLevelSpecificValue(spawnLevel, level, 0.5f, 1.1f, false, LevelIncreaseType.Incremental);
    }

    /// <summary>
    /// When the first prefab ID is this unit's own ID, the level is returned unchanged. Otherwise
    /// that ID is looked up as a unit, its rarity is used (0 if not found), and the
    /// tournament-level gap between the two rarities is added. Example: this rarity maps to 1 and
    /// the spawn rarity to 3, so level 5 gives 7.
    /// </summary>
    public int TotalLevel (int level)
    {
        var skins = GetPrefabIDsAsList();
        // DefaultPrefabSkin is the same entry as skins[0], so both throw on an empty prefab list.
        if (DefaultPrefabSkin == this.uniqueID) return level;
        int spawn;
        var spawnId = skins[0];
        var spawnData = GlobalAppData.instance.unitsDictionary.GetValueOrNull(spawnId);
        if (spawnData != null) spawn = spawnData.rarity;
        else spawn = 0;
        
        int me = this.rarity;
        var levelDif = GetRarityLevelDifference (me, spawn);
        return level + levelDif;
    }
    
    private int GetRarityLevelDifference (int thisRarity, int spawnRarity)
    {
        // Indexes the per-rarity table by rarity value; the result is the spawn level minus this
        // level, so it can be negative.
        var rarityAsLevel = GlobalAppData.instance.globalVariableDictionary.GetUnitTournamentLevelsPerRarity();
        var thisLevel = rarityAsLevel [thisRarity];
        var spawnLevel = rarityAsLevel [spawnRarity];
        var diff = spawnLevel - thisLevel;

        return diff;
    }

    public List<string> GetDeathDamageIds()
    {
        // Returns null rather than an empty list when onDeathDamageIDs is null or empty.
        if(!string.IsNullOrEmpty(onDeathDamageIDs))
        {
            return DeserializationHelper.GetParsedListFromSerializedList<string>(onDeathDamageIDs);
        }
        return null;
    }

    /// <summary>
    /// A failed parse is logged and returns null, so callers must check for null.
    /// </summary>
    public T GetParsedGenericData<T>() where T : class, new()
    {
        T parsedData = Stratosphere.JsonWrapper.DeserializeObject<T>(this.genericData);
        if(parsedData == null)
        {
            Debug.LogError("unitData: Unable to parse generic data to type: " + typeof(T));
            return null;
        }
        return parsedData;
    }
}
