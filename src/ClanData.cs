/*
 * Holds one clan's loaded state and derives values from global config in GlobalAppData.instance.
 * It works out the level from XP through the level config table, picks emblems from the badge
 * lists, and finds the local player's role and privileges. Its unlock checks compare a config
 * row's required player level with the player's own level. Static Current holds the active clan
 * that views read, and farms in buildingPlots are looked up by type, index or ID.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ClanData {
	public ClanData ()
	{
	}

	public string clanID{get;set;}
	public string clanName{get;set;}
	public string clanDescription{get;set;}
	public string ownerID{get;set;}
	public int rank{get;set;}
	public int playerCount{get;set;}
	public int maxPlayerCount{get;set;}
	public int trophies{get;set;}
	public int emblemID{get;set;}
	public int minTrophies{get;set;}
	public bool isPrivate{get;set;}
	public int clanXP{get;set;}
	/// <summary>
	/// Recomputed on every read by scanning the config table, so it always follows clanXP.
	/// </summary>
	public int clanLevel{ get { return GetLevel (clanXP); } }
	public long clanCurrency{get;set;}
	public List<ClanFarmData> buildingPlots{get;set;}
	public string clanStoreOpenTime{get;set;}
	public int clanAbilities{get;set;}
	public static ClanData Current{ get; set; }
	public ClanBarracks Barracks{ get; set; }
	/// <summary>
	/// idList is indexed by role number, so a player found in list i holds ClanRoleType i (see
	/// GetClanRole).
	/// </summary>
	public ClanRole clanRoles;
	public class ClanRole
	{
		public ClanRole(){}
		public List<List<string>> idList{get;set; }
	}
	public List<CardCollectionInfo> turrets { get; set; }

	/// <summary>
	/// Indices of 1000 and above pick from the premium badges: 1003 gives premium badge 3, while 3
	/// gives regular badge 3. Negative or out-of-range indices give null.
	/// </summary>
	public static Sprite GetClanEmblem(int index)
	{
		if (index < 0) {
			return null;
		} else if (index >= 1000) {
			int premiumIndex = index - 1000;
			if (GlobalAppData.instance.PremiumClanBadges.Count > premiumIndex) {
				return GlobalAppData.instance.PremiumClanBadges [premiumIndex];
			}
		} else {
			if (GlobalAppData.instance.ClanBadges.Count > index) {
				return GlobalAppData.instance.ClanBadges [index];
			}
		}
		return null;
	}
	public bool HasAbility(ClanAbilityType ability)
	{
		// clanAbilities is a bit mask, and any bit shared with the requested flag counts as having
		// the ability.
		int result = clanAbilities & (int)ability;
		return result == 0 ? false : true;
	}

	public ClanFarmData GetFarmData(ClanFarmType farmType)
	{
		if (buildingPlots != null) {
			return buildingPlots.Find (x => x.farmType == farmType);
		}
		return null;
	}

	public ClanFarmData GetFarmDataByIndex(int index)
	{
		if (buildingPlots != null && buildingPlots.Count > index) {
			return buildingPlots [index];
		}
		return null;
	}

	public ClanFarmData GetFarmDataByFarmID(string farmID)
	{
		if (buildingPlots != null) {
			return buildingPlots.Find (x => x.farmID == farmID);
		}
		return null;
	}

	public float GetLevelProgress()
	{
		var clanLevelConfigs = GlobalAppData.instance.clanLevelConfigData;
		var levelConfig = clanLevelConfigs.Find (x => x.clanLevel == clanLevel);
		if (levelConfig != null) {
			// Measures the fraction of the way from this level's xpBase to xpNext. For example,
			// base 100, next 300 and XP 200 give 0.5, and the result is clamped to 0..1.
			float XPProgress = ((float)clanXP - (float)levelConfig.xpBase) / ((float)levelConfig.xpNext - (float)levelConfig.xpBase);
			XPProgress = Math.Max (0, Math.Min (XPProgress, 1));
			return XPProgress;
		}
		// With no config row for the level, the progress counts as full.
		return 1;
	}

	public int GetLevel(int xp)
	{
		var clanLevelConfigs = GlobalAppData.instance.clanLevelConfigData;
		// Picks the level whose half-open range [xpBase, xpNext) contains xp, and XP outside every
		// range gives level 0.
		var levelConfig = clanLevelConfigs.Find (x => x.xpBase <= xp && x.xpNext > xp);
		if (levelConfig != null) {
			return levelConfig.clanLevel;
		}
		return 0;
	}

	public int GetMaxXP()
	{
		var clanLevelConfigs = GlobalAppData.instance.clanLevelConfigData;
		var config = clanLevelConfigs.Find (x => x.clanLevel == clanLevel);
		if (config != null) {
			return config.xpNext;
		}
		return 0;
	}

	public ClanRoleType GetClanRole(string playerID)
	{
		ClanRoleType role = ClanRoleType.Member;
		if (clanRoles != null && clanRoles.idList != null) {
			// Lists are checked in index order and the first match wins, while players found in no
			// list stay Member.
			for (int i = 0; i < clanRoles.idList.Count; i++) {
				List<string> currentList = clanRoles.idList [i];
				if (currentList.FindIndex (x => x == playerID) != (-1)) {
					role = (ClanRoleType)i;
					break;
				}
			}
		}
		return role;
	}

	public ClanRoleType GetMyRole()
	{
		return GetClanRole (GlobalAppData.instance.playerProfile.userID);
	}

	public bool DoIHavePrivilege(ClanPrivilege clanPrivilege)
	{
		bool bHasPrivillege = false;
		ClanRoleType roleType = GetMyRole ();
		// Flags come from the global clanRoles row whose role number matches. No row, or a
		// privilege missing from the switch, means false.
		clanRoles clanRoleInfo = GlobalAppData.instance.clanRolesList.Find (x => x.role == (int)roleType);
		if (clanRoleInfo != null) {
			switch (clanPrivilege) {
			case ClanPrivilege.changeClanSettings:
				bHasPrivillege = clanRoleInfo.changeClanSettings;
				break;
			case ClanPrivilege.kickMember:
				bHasPrivillege = clanRoleInfo.kickMember;
				break;
			case ClanPrivilege.buildFarms:
				bHasPrivillege = clanRoleInfo.buildFarms;
				break;
			}
		}
		return bHasPrivillege;
	}

	public bool IsClanStoreReady()
	{
		if (clanStoreOpenTime == null)
			return false;

		// The store counts as open once the target time has been reached or passed.
		if (TimeHelper.GetSecondsUntilTargetTime (clanStoreOpenTime) > 0)
			return false;
		
		return true;
	}

	clanLevelConfig getAbilityClanLevelConfig(string ability)
	{
		var clanLevelConfigs = GlobalAppData.instance.clanLevelConfigData;
		clanLevelConfig currentConfig = clanLevelConfigs.Find (x => x.unlocks == ability);
		return currentConfig;
	}

	/// <summary>
	/// An ability with no unlocking config row is always accessible; otherwise the player must
	/// reach that row's playerLevel.
	/// </summary>
	bool hasAccessTo(string ability)
	{
		var clanLevelConfig = getAbilityClanLevelConfig(ability);
		if (clanLevelConfig != null) {
			var playerLevelConfig = GlobalAppData.instance.GetPlayerLevelInfo ();
			if (clanLevelConfig.playerLevel > playerLevelConfig.playerLevel) {
				return false;
			}
		}
		return true;
	}

	public bool HasAccessToClanStore()
	{
		return hasAccessTo ("Shop");
	}

	public bool HasAccessToFarm(int farmIndex)
	{
		int playerLevel = GetPlayerLevelToUnlockFarm (farmIndex);
		var playerLevelConfig = GlobalAppData.instance.GetPlayerLevelInfo ();
		if (playerLevel > playerLevelConfig.playerLevel) {
			return false;
		}
		return true;
	}

	public bool HasAccessToBarracks()
	{
		return hasAccessTo ("ClanWars");
	}

	public int GetPlayerLevelToUnlockFarm(int farmIndex)
	{
		// Farm abilities start at bit value 4 and shift once per farm index, so index 0 gives 4
		// and index 1 gives 8. The enum name is then matched against the config's unlocks text.
		ClanAbilityType clanAbilityType = (ClanAbilityType)(4 << farmIndex);
		var clanLevelConfigs = GlobalAppData.instance.clanLevelConfigData;
		string sType = clanAbilityType.ToString ();
		var clanLevelConfig = clanLevelConfigs.Find (x => x.unlocks == sType);
		if (clanLevelConfig != null) {
			return clanLevelConfig.playerLevel;
		}
		// With no matching unlock row the required level is 0, so HasAccessToFarm lets any player
		// in.
		return 0;
	}
}
