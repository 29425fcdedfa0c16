/*
 * Builds the configuration for one match from game data. Factory methods pick the scene and game
 * mode from mission, arena, challenge or replay data. The constructor fills the common fields and
 * copies the enemy base HP factor and the campaign level from the mission table. The arena factory
 * draws a random scene and game mode at the same index, avoiding a banned map read from
 * PlayerPrefs. GetReplayMatchType maps the current match's flags onto a replay category. Small
 * ClanWars data holders sit beside it.
 */
using Warzone.Helper;
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Warzone;

public class ClanWarsWallInfo
{
    public int CurrentHP;
    public int Level;
}

public class ClanWarsTowerInfo
{
    public TowerType Type;

    public enum TowerType
    {
        FlameThrower,
        Laser,
        Bomb,
        RapidFire
    }

}

public class ClanWarsInfo
{

}


public class MatchConfig
{
    public string MissionId;
    public string MatchScene;
    public MatchMode MatchMode;
    public GameMode GameMode;
    public MatchType MatchType;

    public string ChallengeId;
    public string ChallengeMatchPoolId;
    public int Campaignlevel;
    public MatchPlayerInfo EnemyInfo;
    public int PlayerWinStreakBeforeMatch;
    public int PlayerTrophiesBeforeMatch;
    public bool UseTournamentSettings;
    public String CachedBoxInfo;
    public ReplayInfo ReplayData;

    public bool IsVsNPCMatch;
    public bool IsChallengeMatch;
    public bool IsCampaignMatch;
    public bool IsFriendlyBattle;

    public int UsedSeed;
    public int ArenaLevel;
    public NPCDefinition MatchedNPC;


    public float EnemyBaseBuildingHPFactor = 1f;

    public bool IsReplay => MatchMode == MatchMode.Replay;

    /// <summary>
    /// An empty or null MissionId short-circuits to false without consulting the tutorial mission
    /// list.
    /// </summary>
    public bool IsTutorialMach => String.IsNullOrEmpty(MissionId) ? false : GlobalAppData.instance.globalVariableDictionary.TutorialMissionIds().Contains(MissionId);

    public MatchConfig(String missionId, String sceneName, MatchMode matchMode, GameMode gameMode, MatchType type)
    {
        this.MissionId = missionId;
        this.MatchMode = matchMode;
        this.MatchScene = sceneName;
        this.GameMode = gameMode;
        this.MatchType = type;
        // Captures the player's trophy count at the moment the config is built.
        this.PlayerTrophiesBeforeMatch = GlobalAppData.instance.playerProfile.trophies;

        this.EnemyInfo = new MatchPlayerInfo();
        this.UseTournamentSettings = false;

        FillWithAdditionalData(this);
    }

    static void FillWithAdditionalData(MatchConfig config)
    {
        if (!string.IsNullOrEmpty(config.MissionId))
        {
            missionData dat = GlobalAppData.instance.missionDataDictionary[config.MissionId];
            float enemyFactor = dat.enemyBBHPFactor;
            config.EnemyBaseBuildingHPFactor = enemyFactor;



            if (config.MatchMode == MatchMode.Campaign)
            {
                // An arena of 0 in the mission data is treated as campaign level 1: arena 3 gives
                // 3, and arena 0 gives 1. Only Campaign-mode configs get this; other modes keep
                // the default of 0.
                config.Campaignlevel = (dat.arena != 0 ? dat.arena : 1);
            }

        }
    }

    public static MatchConfig GetMatchConfigForTestGroup(String missionId, ABTestManager.TestGroup group, MatchType matchtype = MatchType.MultiPlayer)
    {
        MatchConfig config = GetMatchConfig(missionId, matchtype);

        // Only test group C gets a different scene (sceneC); the game mode and all other fields
        // stay as the plain mission config set them.
        if (group == ABTestManager.TestGroup.C)
        {
            config.MatchScene = GlobalAppData.instance.missionDataDictionary[missionId].sceneC;
        }

        return config;
    }

    public static MatchConfig GetMatchConfig(String missionId, MatchType matchtype = MatchType.MultiPlayer)
    {
        // Mission-based configs are always created in Campaign mode, with the mission's game mode
        // string parsed into the GameMode enum.
        MatchConfig matchConfig = new MatchConfig(missionId, GlobalAppData.instance.missionDataDictionary[missionId].scene,
        MatchMode.Campaign, EnumHelper.ParseValue<GameMode>(GlobalAppData.instance.missionDataDictionary[missionId].gameMode), matchtype);

        return matchConfig;
    }

    public static MatchConfig GetMatchConfig(int arenaLevel, MatchType matchtype = MatchType.MultiPlayer)
    {
        // Scenes and GameModes are colon-separated lists read in parallel, so one index picks both
        // a scene and its mode.
        var P2PMatchScenes = GlobalAppData.instance.arenaDataDictionary[arenaLevel].Scenes.Split(':');
        var P2PMatchModes = GlobalAppData.instance.arenaDataDictionary[arenaLevel].GameModes.Split(':');
        // The stored map index is one-based; a missing key reads as 0 and becomes -1, which means
        // no ban.
        int blockMap = PlayerPrefs.GetInt("bannedMap") - 1;
        int randomIndex = 0;

        // The ban is ignored below the draft mode minimum arena. For example, with scenes a:b:c
        // and bannedMap stored as 2, blockMap is 1, so only index 0 or 2 can be drawn.
        if (blockMap < 0 || arenaLevel < GlobalAppData.instance.globalVariableDictionary.getDraftModeMinArena())
        {
            randomIndex = UnityEngine.Random.Range(0, P2PMatchScenes.Length);
        }
        else
        {
            randomIndex = getAvailableMode(arenaLevel,blockMap);

        }
        MatchConfig matchConfig = new MatchConfig(String.Empty, P2PMatchScenes[randomIndex], MatchMode.PvP, EnumHelper.ParseValue<GameMode>(P2PMatchModes[randomIndex]), matchtype);

        return matchConfig;
    }

    static int getAvailableMode(int arenaLevel, int bannedMap)
    {
        var P2PMatchScenes = GlobalAppData.instance.arenaDataDictionary[arenaLevel].Scenes.Split(':');
        var P2PMatchModes = GlobalAppData.instance.arenaDataDictionary[arenaLevel].GameModes.Split(':');

        // With a single scene the ban cannot be honored, so index 0 is returned.
        if (P2PMatchScenes.Length > 1)
        {
            var randomIndex = UnityEngine.Random.Range(0, P2PMatchScenes.Length);

            // Redraws by recursing until the drawn index differs from the banned one.
            if (randomIndex == bannedMap)
            {
                //loop until you get another random number
                return getAvailableMode(arenaLevel, bannedMap);
            }
            else
            {
                return randomIndex;

            }
        }
        else
        {
            return 0;
        }
    }

    public static MatchConfig GetMatchConfig(String sceneName, GameMode gameMode, MatchType matchtype = MatchType.MultiPlayer)
    {
        MatchConfig matchConfig = new MatchConfig(String.Empty, sceneName, MatchMode.PvP, gameMode, matchtype);

        return matchConfig;
    }

    public static MatchConfig GetMatchConfig(List<GameMode> gameModes, ChallengeEventData challengeData, MatchType matchtype = MatchType.MultiPlayer)
    {
        // The int overload of Range excludes the upper bound, so any list index can be drawn; the
        // scene is looked up from the chosen mode, not from arena data.
        int randomGameMode = UnityEngine.Random.Range(0, gameModes.Count);
        GameMode rndMode = gameModes[randomGameMode];
        String sceneName = GameManager.GetSceneNameForGameMode(gameModes[randomGameMode]);

        MatchConfig matchConfig = new MatchConfig(String.Empty, sceneName, MatchMode.PvP, rndMode, matchtype);
        // Stores the challenge id and matchmaking pool and marks the config as a challenge match.
        matchConfig.ChallengeId = challengeData.uniqueID;
        matchConfig.ChallengeMatchPoolId = challengeData.matchMakingPool;
        matchConfig.IsChallengeMatch = true;

        return matchConfig;
    }

    public static MatchConfig GetMatchConfig(ReplayInfo replayData)
    {
        MatchConfig config = new MatchConfig(String.Empty, replayData.SceneName, MatchMode.Replay, replayData.PlayedMode, MatchType.MultiPlayer);

        config.ReplayData = replayData;
        // Takes the enemy's name and trophies from PlayerInfos index 1, so the replay must hold at
        // least two player entries.
        config.EnemyInfo.Name = replayData.PlayerInfos[1].Name;
        config.EnemyInfo.Trophies = replayData.PlayerInfos[1].Trophies;
        config.UseTournamentSettings = replayData.UseTournamentLevels;
        config.UsedSeed = replayData.UsedSeed;
        config.ArenaLevel = replayData.ArenaLevel;

        return config;
    }

    public ReplayInfo.MatchType GetReplayMatchType()
    {
        // Reads the flags of GameManager's current match config, not of this instance. They are
        // checked in the order friendly battle, challenge, campaign, falling back to Ladder.
        ReplayInfo.MatchType matchType = ReplayInfo.MatchType.None;
        if (GameManager.Instance.CurrentMatchConfig.IsFriendlyBattle)
        {
            matchType = ReplayInfo.MatchType.FriendlyBattle;
        }
        else if (GameManager.Instance.CurrentMatchConfig.IsChallengeMatch)
        {
            matchType = ReplayInfo.MatchType.Challenge;
        }
        else if (GameManager.Instance.CurrentMatchConfig.IsCampaignMatch)
        {
            matchType = ReplayInfo.MatchType.Campaign;
        }
        else
        {
            matchType = ReplayInfo.MatchType.Ladder;
        }
        return matchType;
    }
}
