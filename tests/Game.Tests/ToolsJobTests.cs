using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using GameSparks;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static HostRun;

public class ToolsJobTests
{
    const string EnterName = "tap InputField.set_text Tester\ntap EnterNamePopup.OnEditComplete\ntap EnterNamePopup.SetPlayerName\nframes 20\n";

    /// <summary>A fresh load of the game's assemblies: their statics start afresh, as in a new app process.</summary>
    class FreshApp : AssemblyLoadContext
    {
        readonly string folder = Path.GetDirectoryName(typeof(Host).Assembly.Location);

        public FreshApp() : base(true)
        {
        }

        protected override Assembly Load(AssemblyName name)
        {
            string path = Path.Combine(folder, name.Name + ".dll");
            return name.Name.StartsWith("xunit") || !File.Exists(path) ? null : LoadFromAssemblyPath(path);
        }
    }

    /// <summary>Runs one of this class's static scenarios in a fresh load of the game; answers what it answers.</summary>
    static object InFreshApp(string scenario)
    {
        FreshApp app = new FreshApp();
        try
        {
            // Types the game looks up by name (its binary clone of the profile) come from the same fresh load.
            using IDisposable scope = app.EnterContextualReflection();
            return app.LoadFromAssemblyPath(typeof(ToolsJobTests).Assembly.Location).GetType("ToolsJobTests")
                .GetMethod(scenario, BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
        }
        finally
        {
            app.Unload();
        }
    }

    static int Index(List<string> log, string start)
    {
        return log.FindIndex(line => line.StartsWith(start));
    }

    [Fact]
    public void AnalyticsAndAttributionRunFromTheStartAndTheServiceGetsThePushIdAndTheNewUserFlow()
    {
        List<string> log = RunHost(NewDevice(), SkipTutorial + EnterName + "tap UIManager.OnButtonPressed 1\nframes 20\n");

        Assert.True(Index(log, "[DeltaDNA] Started") < Index(log, "[DeltaDNA] Record newPlayer {}"));
        Assert.True(Index(log, "[AppsFlyer] init") >= 0 && Index(log, "[AppsFlyer] trackRichEvent af_newArena_1 {arena=1}") >= 0);
        Assert.True(Index(log, "[DeltaDNA] Record loginSuccess {gameSparksID=") >= 0);
        // The device's messaging token reaches the game's handler before the login, which registers it with the service.
        string token = log.First(line => line.StartsWith("[SSLog] Received Registration Token: ")).Split(' ').Last();
        int register = log.IndexOf("[GameSparks] request {\"@class\":\".LogEventRequest\",\"eventKey\":\"CC_RegisterPushID\",\"platform\":\"Android\",\"pushID\":\"" + token + "\"}");
        Assert.True(register > log.IndexOf("[SSLog] Player Authenticated."));
        // Entering the name is the new user flow's menu step 2.1, sent to DeltaDNA, AppsFlyer and the service.
        int name = log.IndexOf("tap EnterNamePopup.SetPlayerName");
        Assert.True(Index(log, "[DeltaDNA] Record newUserFlow {nufProgress=2.1") > name);
        Assert.True(log.IndexOf("[AppsFlyer] trackRichEvent af_newUserFlow_sub_2.1 {}") > name);
        Assert.Contains("[GameSparks] request {\"@class\":\".LogEventRequest\",\"eventKey\":\"CC_SendPlayerBehaviorData\",\"nufMatch\":2,\"nufProgressStep\":1,\"combinedNufStep\":\"2.1\",\"abTestGroup\":\"A\"}", log);
        // The player's first screen tap (the clan button the menu's hint points at) is the first screen click.
        Assert.True(log.IndexOf("[GameSparks] request {\"@class\":\".LogEventRequest\",\"eventKey\":\"CC_SendPlayerBehaviorData\",\"firstButtonsClicked\":[\"\",\"1\"]}") > log.IndexOf("Clicked: 1"));
        Assert.Contains("Sending Player Behavior Data Sucessfull", log);
    }

    /// <summary>The data updater in a developer scene of its own, with three tables listed in its inspector: its
    /// upload. Answers each listed table as the Assets hold it and as the service keeps it, and the exceptions.</summary>
    static string[] UploadTablesScenario()
    {
        // The host points the engine at a fresh data folder and the game's Assets; the developer scene then replaces
        // the game's scenes.
        Host.Start(NewDevice());
        Engine.Reset();
        GameSparksDataUpdater updater = new GameObject("UpdateAll").AddComponent<GameSparksDataUpdater>();
        string[] listed = { "unitData", "StringTable", "arenaData" };
        typeof(GameSparksDataUpdater).GetField("tableList", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(updater, listed.ToList());
        Engine.Frames(2);

        updater.UpdateAll();
        Engine.Frames(20);

        List<string> result = new List<string>();
        foreach (string table in listed.Concat(new[] { "missionData" }))
        {
            string kept = Path.Combine(GameSparksStandInService.DataTableFolder, table + ".json");
            result.Add(Stratosphere.Json.Serialize(Stratosphere.Json.Deserialize(File.ReadAllText(Path.Combine(Application.dataPath, "DataTable", table + ".json")))));
            result.Add(File.Exists(kept) ? Stratosphere.Json.Serialize(Stratosphere.Json.Deserialize(File.ReadAllText(kept))) : null);
        }
        result.Add(string.Join("\n", Engine.Exceptions));
        return result.ToArray();
    }

    [Fact]
    public void TheDataUpdaterUploadsEachListedTableAndTheServiceKeepsItsRows()
    {
        string[] result = (string[])InFreshApp(nameof(UploadTablesScenario));

        Assert.Equal(result[0], result[1]);
        Assert.Equal(result[2], result[3]);
        Assert.Equal(result[4], result[5]);
        Assert.Null(result[7]);
        Assert.Equal("", result[8]);
    }

    /// <summary>The developer menu (its screen hides itself on Start and nothing in the game shows it) placed in the
    /// menu of a new player who skipped the tutorial: 250 soft currency added. Answers the currency before, the
    /// profile's and the service's after, and the exceptions the menu's path threw.</summary>
    static int[] AddSoftCurrencyScenario()
    {
        Host.Start(NewDevice());
        Host.RunStart();
        foreach (string line in (SkipTutorial + EnterName).Split('\n'))
        {
            Host.Command(line);
        }
        SceneLinker.Build(SceneLinker.Of(typeof(GameManagerDebugUIHandler)));
        GameManagerDebugUIHandler debug = UnityEngine.Object.FindObjectOfType<GameManagerDebugUIHandler>();
        ((InputField)typeof(GameManagerDebugUIHandler).GetField("inputCurrency", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(debug)).text = "250";
        int before = GlobalAppData.instance.playerProfile.softCurrency;
        int exceptions = Engine.Exceptions.Count;

        debug.AddCurrency(0);
        Engine.Frames(5);

        int thrown = Engine.Exceptions.Skip(exceptions).Count(e => e.StackTrace.Contains("GameManagerDebugUIHandler") || e.StackTrace.Contains("AlmeliaUtility"));
        return new[] { before, (int)GlobalAppData.instance.playerProfile.softCurrency, System.Convert.ToInt32(GameSparksStandInService.Record["currency1"]), thrown };
    }

    [Fact]
    public void TheDebugMenuAddsSoftCurrencyOnTheServiceAndTheMenuReloadsTheProfile()
    {
        int[] result = (int[])InFreshApp(nameof(AddSoftCurrencyScenario));

        Assert.Equal(500, result[0]);
        Assert.Equal(750, result[1]);
        Assert.Equal(750, result[2]);
        Assert.Equal(0, result[3]);
    }

    static readonly List<string> s_log = new List<string>();

    /// <summary>A new player who skipped the tutorial and entered a name, in the menu, with the developer menu placed
    /// there (nothing in the game shows it); the log from here on is kept.</summary>
    static GameManagerDebugUIHandler MenuWithDebugMenu(string taps = "")
    {
        Host.Start(NewDevice());
        Host.RunStart();
        foreach (string line in (SkipTutorial + EnterName + taps).Split('\n'))
        {
            Host.Command(line);
        }
        UnityEngine.Debug.LogWritten += (text, type) => s_log.Add((type == LogType.Log ? "" : type + ": ") + text);
        return DebugMenu();
    }

    static GameManagerDebugUIHandler DebugMenu()
    {
        SceneLinker.Build(SceneLinker.Of(typeof(GameManagerDebugUIHandler)));
        return UnityEngine.Object.FindObjectsOfType<GameManagerDebugUIHandler>().Last();
    }

    /// <summary>Runs frames until the log shows the line (or the frames run out); answers its index.</summary>
    static int FramesUntil(string line, int from = 0)
    {
        for (int i = 0; i < 600 && s_log.IndexOf(line, from) < 0; i++)
        {
            Engine.Frame();
        }
        return s_log.IndexOf(line, from);
    }

    static object[] WinAllMissionsScenario()
    {
        GameManagerDebugUIHandler debug = MenuWithDebugMenu();
        Dictionary<string, int> before = new Dictionary<string, int>(GlobalAppData.instance.playerProfile.campaignMissionStats);

        debug.WinAllMissions();
        Engine.Frames(5);

        Dictionary<string, object> kept = (Dictionary<string, object>)((Dictionary<string, object>)GameSparksStandInService.Record["custom"])["campaignMissionStats"];
        return new object[]
        {
            Stratosphere.Json.Serialize(before), Stratosphere.Json.Serialize(GlobalAppData.instance.playerProfile.campaignMissionStats),
            string.Join(",", kept.Select(e => e.Key + "=" + e.Value)), Engine.Exceptions.Count
        };
    }

    [Fact]
    public void TheDebugMenuWinsEveryMissionOfTheCampaignArenasWithThreeStarsAndKeepsTheScoresPlayed()
    {
        object[] result = (object[])InFreshApp(nameof(WinAllMissionsScenario));

        // The skipped tutorial left its mission at one star; the arena 0 missions are added with three.
        Assert.Equal("{\"mi_tut_01\":1}", result[0]);
        Assert.Equal("{\"mi_tut_01\":1,\"mi_0_01\":3,\"mi_0_02\":3}", result[1]);
        Assert.Equal("mi_tut_01=1,mi_0_01=3,mi_0_02=3", result[2]);
        Assert.Equal(0, result[3]);
    }

    static object[] ResetAccountScenario()
    {
        GameManagerDebugUIHandler debug = MenuWithDebugMenu();
        string device = PlayerPrefs.GetString("DevID");

        debug.ResetAccount();
        Engine.Frames(600);

        SkipTutorialPopupHandler skip = UnityEngine.Object.FindObjectOfType<SkipTutorialPopupHandler>();
        return new object[]
        {
            device, PlayerPrefs.GetString("DevID"), s_log.ToArray(), skip != null && skip.gameObject.activeInHierarchy,
            GlobalAppData.instance.playerProfile.username, (int)GlobalAppData.instance.playerProfile.softCurrency, Engine.Exceptions.Count
        };
    }

    [Fact]
    public void TheDebugMenuResetsTheAccountAndTheRestartedAppSignsInANewPlayerOnANewDeviceId()
    {
        object[] result = (object[])InFreshApp(nameof(ResetAccountScenario));
        List<string> log = ((string[])result[2]).ToList();

        string newDevice = (string)result[1];
        Assert.NotEqual(result[0], newDevice);
        int at = log.IndexOf("[GameSparks] request {\"@class\":\".LogEventRequest\",\"eventKey\":\"CC_CreateNewUser\",\"force\":\"1\"}");
        Assert.True(at >= 0);
        // The app restarts and signs in afresh with the new device id: a new player at the tutorial choice.
        at = log.FindIndex(at, l => l == "[Engine] Loading scene 1 'Splash' (Single)");
        at = log.FindIndex(at, l => l.StartsWith("[GameSparks] request {\"@class\":\".DeviceAuthenticationRequest\",\"deviceId\":\"" + newDevice + "\""));
        Assert.True(log.FindIndex(at, l => l.Contains("\"newPlayer\":true")) > at);
        Assert.True((bool)result[3]);
        Assert.Equal("", result[4]);
        Assert.Equal(500, result[5]);
        Assert.Equal(0, result[6]);
    }

    static object[] NpcMatchScenario()
    {
        GameManagerDebugUIHandler debug = MenuWithDebugMenu();

        debug.HandleStartSpecificSinglePlayerMatch("Arena1_Match");
        FramesUntil("Starting Match");

        return new object[]
        {
            s_log.ToArray(), UnityEngine.SceneManagement.SceneManager.GetActiveScene().name, GameManager.Instance.CurrentMatchConfig.MatchType.ToString(),
            GameManager.Instance.MatchedNPC.NPCId, Engine.Exceptions.Count
        };
    }

    [Fact]
    public void TheDebugMenuStartsAMatchInTheNamedSceneAgainstTheNPCTheServerNames()
    {
        object[] result = (object[])InFreshApp(nameof(NpcMatchScenario));
        List<string> log = ((string[])result[0]).ToList();

        int at = log.IndexOf("[GameSparks] request {\"@class\":\".LogEventRequest\",\"eventKey\":\"CC_MatchWithNPC\",\"matchForChallenge\":\"0\",\"challengeId\":\"\"}");
        Assert.True(at >= 0);
        at = log.IndexOf("[Engine] Loading scene 13 'Arena1_Match' (Single)", at);
        Assert.True(log.IndexOf("GameManager.Instance.MatchedNPC.NPCId: bot_1_01", at) > at);
        Assert.True(log.IndexOf("Starting Match", at) > at);
        Assert.Equal("Arena1_Match", result[1]);
        Assert.Equal("MultiplayerVsNPC", result[2]);
        Assert.Equal("bot_1_01", result[3]);
        Assert.Equal(0, result[4]);
    }

    static object[] ReplaysScenario()
    {
        // A match against the NPC saves its replay on the service.
        GameManagerDebugUIHandler debug = MenuWithDebugMenu("tap FightScreenHandler.OnJoinGame\nframes 9000\ntap MatchOverUIHandler.ReturnToMenu\n" +
            "frames 30\ntap ArenaUpPopupHandler.Close\nframes 300\n");
        Dictionary<string, object> saved = (Dictionary<string, object>)((List<object>)GameSparksStandInService.Record["replays"]).Single();
        string id = (string)saved["replayId"];
        int exceptions = Engine.Exceptions.Count;

        debug.GetPlayerReplays();
        debug.TestSharingReplay(id);
        debug.TestReplayById("missing");
        Engine.Frames(5);
        debug.TestReplayById(id);
        int started = FramesUntil("Starting Match");
        MatchConfig byId = GameManager.Instance.CurrentMatchConfig;
        DebugMenu().PlayLatestReplay();
        FramesUntil("Starting Match", started + 1);
        MatchConfig latest = GameManager.Instance.CurrentMatchConfig;

        return new object[]
        {
            s_log.ToArray(), id, Convert.ToInt32(saved["usedSeed"]), byId.MatchMode + " " + byId.ReplayData.ReplayId + " " + byId.UsedSeed,
            latest.MatchMode + " " + latest.ReplayData.ReplayId + " " + latest.UsedSeed, Engine.Exceptions.Count - exceptions
        };
    }

    [Fact]
    public void TheDebugMenuListsThePlayersReplaysPlaysTheLatestAndOneByIdAndSharingWithoutAClanIsRefused()
    {
        object[] result = (object[])InFreshApp(nameof(ReplaysScenario));
        List<string> log = ((string[])result[0]).ToList();
        string id = (string)result[1];

        int at = log.IndexOf("[GameSparks] request {\"@class\":\".LogEventRequest\",\"eventKey\":\"CC_GetPlayersReplays\"}");
        Assert.True(log.FindIndex(at + 1, l => l.StartsWith("[GameSparks] answer {\"scriptData\":{\"playerReplays\":[{\"")) > at);
        // The player has no clan: the service refuses the share and the game logs it.
        Assert.Contains("Error: [SSLog] CC_ShareReplay has failed. {\"replay\":\"NO_CLAN\"}", log);
        // An unknown id runs the game's error path.
        at = log.IndexOf("Error: BackendManager: There was an error when trying to get a replay with the following id: missing");
        Assert.Equal("Error: There was an error!", log[at + 1]);
        // The replay by its id, then the latest replay, each played back in its scene with the seed it was played with.
        string replay = "Replay " + id + " " + result[2];
        Assert.Equal(replay, result[3]);
        Assert.Equal(replay, result[4]);
        Assert.Equal(2, log.Count(l => l == "[Engine] Loading scene 13 'Arena1_Match' (Single)"));
        Assert.Equal(0, result[5]);
    }

    const string CampaignMatch = "tap FightScreenHandler.OnStartSinglePlayer\nframes 60\ntap CampaingMapUIHandler.ShowMissionDetails\n" +
        "tap MissionInfoPopupHandler.OnButtonPress confirm\n";

    [Fact]
    public void TheMatchsDebugPanelStopsTheAIMovesTheClockToOvertimeAndEndsTheMatch()
    {
        List<string> log = RunHost(NewDevice(), SkipTutorial + CampaignMatch + "frames 120\ntap DebugGUI.OnToggleAI\nshow DebugGUI\nframes 100\n" +
            "tap DebugGUI.SetTimeToEnd\nframes 200\ntap DebugGUI.OnEndGame\nframes 30\n");

        int toggle = log.IndexOf("tap DebugGUI.OnToggleAI");
        Assert.True(toggle > log.IndexOf("Starting Match"));
        // The label names what the next press does.
        Assert.Equal("  ToggleAIText: \"ToggleAI On\"", log.Find(l => l.StartsWith("  ToggleAIText: ")));
        int overtime = log.IndexOf("Going into Overtime: 60");
        // Five seconds before the end: overtime comes within the next 200 frames (at 30 a second).
        Assert.True(overtime > log.IndexOf("tap DebugGUI.SetTimeToEnd"));
        int end = log.IndexOf("tap DebugGUI.OnEndGame");
        Assert.True(end > overtime);
        Assert.Equal(new[] { "EndMatch has been called", "Won? False", "Match Over" }, log.Skip(end + 1).Take(3));
        // The match's analytics, set up with the panel, are sent; the AI played nothing after it was stopped.
        Assert.True(Index(log, "[GameSparks] request {\"@class\":\".LogEventRequest\",\"eventKey\":\"CC_SendAnalyticsData\"") > end);
        Assert.DoesNotContain(log.Skip(toggle), l => l.StartsWith("Played Card: ") || l.StartsWith("Exception: "));
    }

    /// <summary>The entity test scene (the tool and the randomizer it seeds) as the engine starts it; then a unit
    /// spawned by its id, whose prefab is not here, and the loaded unit destroyed.</summary>
    static object[] EntityIntegrationScenario()
    {
        Host.Start(NewDevice());
        Engine.Reset();
        UnityEngine.Debug.LogWritten += (text, type) => s_log.Add(text);
        SceneLinker.Build(SceneLinker.Of(typeof(EntityIntegrationTest)), SceneLinker.Of(typeof(SeededRandomizer)));
        // The tested entity is what the tool spawns: the scene holds none (the linker gives every reference one).
        UnityEngine.Object.Destroy(EntityIntegrationTest.Instance.TestedEntity.gameObject);
        EntityIntegrationTest.Instance.TestedEntity = null;
        Engine.Frames(2);
        int started = Engine.Exceptions.Count;

        string thrown = null;
        try
        {
            EntityIntegrationTest.Instance.SpawnUnit("ud_1_01", PlayerSlot.Player1, Vector3.zero);
        }
        catch (ArgumentException e)
        {
            thrown = e.Message;
        }
        EntityIntegrationTest.Instance.DestroyLoadedUnit();
        Engine.Frames(2);

        return new object[] { s_log.ToArray(), started, thrown, EntityIntegrationTest.Instance.TestedEntity == null, Engine.Exceptions.Count };
    }

    [Fact]
    public void TheEntityTestSceneStartsSeededAndAUnitWithoutAPrefabLeavesNoEntityToDestroy()
    {
        object[] result = (object[])InFreshApp(nameof(EntityIntegrationScenario));
        List<string> log = ((string[])result[0]).ToList();

        Assert.StartsWith("Setting seed : ", log[0]);
        Assert.Equal(0, result[1]);
        // Neither Units/ nor Tests/ holds the prefab: the engine refuses to instantiate nothing, as the code expects.
        Assert.Equal("The Object you want to instantiate is null.", result[2]);
        Assert.True((bool)result[3]);
        Assert.Equal("Cannot destroy entity. Entity has not been created and is null!", log.Last());
        Assert.Equal(0, result[4]);
    }

    /// <summary>The cluster tool in a running campaign match: the local player's own entities, then three units side
    /// by side and one apart (the units' prefabs are not here, so they stand as bare entities).</summary>
    static object[] ClusterScenario()
    {
        Host.Start(NewDevice());
        Host.RunStart();
        UnityEngine.Debug.LogWritten += (text, type) => s_log.Add(text);
        foreach (string line in (SkipTutorial + CampaignMatch).Split('\n'))
        {
            Host.Command(line);
        }
        FramesUntil("Starting Match");
        ClusterSystemTest tool = new GameObject("ClusterSystemTest").AddComponent<ClusterSystemTest>();
        tool.SlotToTest = PlayerSlot.Player1;
        tool.TestRadius = 1f;
        tool.ClusterSize = 2f;
        List<Entity> owned = Level.Instance.GetPlayerForSlot(PlayerSlot.Player1).OwnedEntities;
        int ownBefore = owned.Count;
        int exceptions = Engine.Exceptions.Count;

        tool.FindClustersForAllEntitiesOfPlayer();
        foreach (Vector3 at in new[] { new Vector3(0f, -5f, 0f), new Vector3(1f, -5f, 0f), new Vector3(2f, -5f, 0f), new Vector3(8f, -5f, 0f) })
        {
            GameObject go = new GameObject("unit");
            go.SetActive(false);
            go.transform.position = at;
            owned.Add(go.AddComponent<Entity>());
        }
        tool.FindClustersForAllEntitiesOfPlayer();

        List<int> sizes = ClusterSystem.CalculateClustersForEntities(owned, tool.TestRadius).Select(c => c.Elements.Count).OrderBy(n => n).ToList();
        return new object[] { ownBefore, string.Join(",", sizes), Engine.Exceptions.Count - exceptions };
    }

    [Fact]
    public void TheClusterToolRunsInAMatchOnThePlayersEntitiesAndFindsTheUnitsStandingTogether()
    {
        object[] result = (object[])InFreshApp(nameof(ClusterScenario));

        // No unit of the player stands in the match yet (their prefabs are not here).
        Assert.Equal(0, result[0]);
        // The three units within twice the radius of each other form one cluster (drawn, being bigger than two); the
        // one apart is a cluster of its own.
        Assert.Equal("1,3", result[1]);
        Assert.Equal(0, result[2]);
    }
}
