/*
 * Fills a unit's stat panel from unitData at a given level, in three forms. Initialise shows a
 * card as seen by the local player or by an alternate profile. InitialiseForOpponent applies the
 * level directly. InitialiseAndShowUpgradeInfo shows each levelled stat moving from the previous
 * level to the current one. All three swap two spawn unit IDs for the unit at their spawnUnitId
 * while keeping the spawn's maxMinions as the count, and all finish in ShowMirrorStats, which
 * gives the mirror rows nonzero values for only one unit ID.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CoreStatsDisplayHandler : MonoBehaviour {
    
    [SerializeField] private StatDisplayElement   healthStat;
    [SerializeField] private StatDisplayElement   deployTimeStat;
    [SerializeField] private StatDisplayElement   lifeTimeStat;
    [SerializeField] private StatDisplayElement   speedStat;
    [SerializeField] private StatDisplayElement   countStat;
    [SerializeField] private StatDisplayElement   spawnLevelStat;
    [SerializeField] private StatDisplayElement   deathDamageStat;
    [SerializeField] private StatDisplayElement[] mirrorStats;
    [SerializeField] private StatDisplayElement   maxShieldStat;

    public void Initialise(unitData unit, int level, ProfileData alternateProfile = null) {
		
		var profile = alternateProfile == null ? GlobalAppData.instance.playerProfile : alternateProfile;
		
		if(unit == null)
		{
			Debug.LogWarning("UNIT IS NULL CANNOT INITIALISE CORE STAT DISPLAY");
			return;
		}

		int minionCount = 0;
		
		// if this unit is a spawn unit, then display the most recent parent instead
		if(unit.uniqueID == "ud_3_08" || unit.uniqueID == "ud_3_14")
		{
			minionCount = unit.maxMinions;
			unit = GlobalAppData.instance.unitsDictionary[unit.spawnUnitId];
		}

		// Only cards in the profile's collection use the given level; other cards show health,
		// spawn level and shield at level 1. Units with negative rarity show their raw base values
		// in both cases.
		if(profile.cardCollection.ContainsKey(unit.uniqueID))
		{
			healthStat.Initialise(unit.rarity < 0 ? unit.maxHealth : unit.TotalMaxHealth(level));
			// Spawn level here comes from TotalSpanwLevelForLocalPlayer rather than from the level
			// argument.
			spawnLevelStat.Initialise(unit.rarity < 0 ? unit.spawnLevel : unit.TotalSpanwLevelForLocalPlayer);
			maxShieldStat.Initialise(unit.rarity < 0 ? unit.maxShield : unit.TotalMaxShield(level));
		}
		else
		{
			healthStat.Initialise(unit.rarity < 0 ? unit.maxHealth : unit.TotalMaxHealth(1));
			spawnLevelStat.Initialise(unit.rarity < 0 ? unit.spawnLevel : unit.TotalSpawnLevel(1));
			maxShieldStat.Initialise(unit.rarity < 0 ? unit.maxShield : unit.TotalMaxShield(1));
		}

        deployTimeStat.Initialise(unit.deployTime);
        lifeTimeStat.Initialise(unit.lifetime);
        speedStat.Initialise(unit.moveSpeed);
        // A minion count carried over from a swapped spawn unit is used in place of the parent's
        // count when it is above zero.
        countStat.Initialise(minionCount > 0 ? minionCount:unit.count,0,1);

        List<string> deathDamageIDs = unit.GetDeathDamageIds();
		// Only the first death damage ID is used; a null list gives an empty ID, and the stat then
		// shows a death damage of 0.
		string damageUnitID = deathDamageIDs != null ? deathDamageIDs[0] : string.Empty;
		if(!string.IsNullOrEmpty(damageUnitID)) {
			damageData ddUnit = GlobalAppData.instance.attacksDictionary[damageUnitID];
			deathDamageStat.Initialise(ddUnit.TotalDamage(level));
		}
		else {
			deathDamageStat.Initialise(0);
		}

        ShowMirrorStats(unit, level);
    }

	public void InitialiseForOpponent(unitData unit, int level) {
		
		int minionCount = 0;

		// if this unit is a spawn unit, then display the most recent parent instead
		if(unit.uniqueID == "ud_3_08" || unit.uniqueID == "ud_3_14")
		{
			minionCount = unit.maxMinions;
			unit = GlobalAppData.instance.unitsDictionary[unit.spawnUnitId];
		}
		
		// Unlike Initialise, there is no collection or rarity check here, so every levelled stat
		// uses level as given.
		healthStat.Initialise(unit.TotalMaxHealth(level));
		deployTimeStat.Initialise(unit.deployTime);
		lifeTimeStat.Initialise(unit.lifetime);
		speedStat.Initialise(unit.moveSpeed);
		countStat.Initialise(minionCount > 0 ? minionCount : unit.count);
		spawnLevelStat.Initialise(unit.TotalSpawnLevel(level));
		maxShieldStat.Initialise(unit.TotalMaxShield(level));

		List<string> deathDamageIDs = unit.GetDeathDamageIds();
		string damageUnitID = deathDamageIDs != null ? deathDamageIDs[0] : string.Empty;
		if(!string.IsNullOrEmpty(damageUnitID)) {
			damageData ddUnit = GlobalAppData.instance.attacksDictionary[damageUnitID];
			deathDamageStat.Initialise(ddUnit.TotalDamage(level));
		}
		else {
			deathDamageStat.Initialise(0);
		}

		ShowMirrorStats(unit, level);
	}

	public void InitialiseAndShowUpgradeInfo(unitData unit, int level = -1, bool bAnimate = true, ProfileData alternateProfile = null) {
		
		var profile = alternateProfile == null ? GlobalAppData.instance.playerProfile : alternateProfile;
		
		int minionCount = 0;
		// if this unit is a spawn unit, then display the most recent parent instead
		if(unit.uniqueID == "ud_3_08" || unit.uniqueID == "ud_3_14")
		{
			minionCount = unit.maxMinions;
			unit = GlobalAppData.instance.unitsDictionary[unit.spawnUnitId];
		}

		// A level of -1 reads the current card level from the profile's cardCollection. prevLevel
		// is one lower, so a card at level 5 animates health, shield, death damage and spawn level
		// from their level 4 values to their level 5 values.
		int currLevel = level == -1 ? profile.cardCollection[unit.uniqueID].level : level;
		int prevLevel = currLevel - 1;

		healthStat.Initialise(unit.TotalMaxHealth(prevLevel), unit.TotalMaxHealth(currLevel), 0, 0, bAnimate);

		maxShieldStat.Initialise(unit.TotalMaxShield(prevLevel), unit.TotalMaxShield(currLevel), 0, 0, bAnimate);

		deployTimeStat.Initialise(unit.deployTime);
		lifeTimeStat.Initialise(unit.lifetime);
		speedStat.Initialise(unit.moveSpeed);
		countStat.Initialise(minionCount > 0 ? minionCount : unit.count);

		List<string> deathDamageIDs = unit.GetDeathDamageIds();
		string damageUnitID = deathDamageIDs != null ? deathDamageIDs[0] : string.Empty;
		if(!string.IsNullOrEmpty(damageUnitID)) {
			damageData ddUnit = GlobalAppData.instance.attacksDictionary[damageUnitID];
			deathDamageStat.Initialise(ddUnit.TotalDamage(prevLevel), ddUnit.TotalDamage(currLevel), 0, 0, bAnimate);
		}
		else {
			deathDamageStat.Initialise(0);
		}

		int spawnCount = unit.TotalSpawnLevel(currLevel);
		int spawnCountPrev = unit.TotalSpawnLevel(prevLevel);
		spawnLevelStat.Initialise(spawnCountPrev, spawnCount, 0, 0, bAnimate);

		// ShowMirrorStats receives prevLevel; in upgrade mode it also reads level + 1, which
		// brings it back to currLevel.
		ShowMirrorStats(unit, prevLevel, true, bAnimate);
	}

    private void ShowMirrorStats(unitData unit, int level, bool bShowUpgrade = false, bool bAnimate = false) {

		// Only the unit with this ID shows mirror values; for any other unit every mirror row is
		// set to 0.
		bool isMirror = unit.uniqueID == "ud_3_12";

        if(bShowUpgrade) {
            for(int i = 0; i < mirrorStats.Length; i++) {
                // With level equal to prevLevel, mirrorLevel is the earlier value and
                // mirrorLevelPrev is the later value at currLevel. They go to Initialise in that
                // order, matching the previous-then-current pair used for health.
                int mirrorLevel     = EntityConfig.GetSpawnLevelForMirroredCard(i, level        );
                int mirrorLevelPrev = EntityConfig.GetSpawnLevelForMirroredCard(i, level + 1    );
                mirrorStats[i].Initialise(isMirror ? mirrorLevel : 0, isMirror ? mirrorLevelPrev : 0, 0, 0, bAnimate);
            }
        }
        else {
            for(int i = 0; i < mirrorStats.Length; i++) {
                int mirrorLevel = EntityConfig.GetSpawnLevelForMirroredCard(i, level);
                mirrorStats[i].Initialise(isMirror ? mirrorLevel : 0);
            }
        }
    }
}
