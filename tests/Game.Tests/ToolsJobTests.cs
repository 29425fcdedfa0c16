using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;
using static HostRun;

// The developer tools, each reached by taps from the start where the host's scenes place it: the developer menu beside
// the main menu (and the two developer scenes its scene list loads), the match's debug panel and cluster tool; and the
// analytics and attribution the game sends on its own.
public class ToolsJobTests
{
    const string EnterName = "tap InputField.set_text Tester\ntap EnterNamePopup.OnEditComplete\ntap EnterNamePopup.SetPlayerName\nframes 20\n";

    /// <summary>The developer menu hides itself as the menu comes up; its button shows it.</summary>
    const string DebugMenu = "tap GameManagerDebugUIHandler.SetShowStatus True\n";

    const string CampaignMatch = "tap FightScreenHandler.OnStartSinglePlayer\nframes 60\ntap CampaingMapUIHandler.ShowMissionDetails\n" +
        "tap MissionInfoPopupHandler.OnButtonPress confirm\n";

    static readonly System.Lazy<string> s_menu = new System.Lazy<string>(() => NewPlayer(SkipTutorial + EnterName));

    /// <summary>A copy of the device of a new player who skipped the tutorial and entered a name, in the menu.</summary>
    static string AtMenu()
    {
        return CopyOf(s_menu.Value);
    }

    /// <summary>The developer menu's scene list: 0 the data updater's scene, 1 the entity test's.</summary>
    static string LoadScene(int index)
    {
        return DebugMenu + "tap GameManagerDebugUIHandler/Dropdown.set_value " + index + "\ntap GameManagerDebugUIHandler.OnLoadSelectedScene\nframes 5\n";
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


    [Fact]
    public void TheDataUpdaterSceneFromTheDebugMenuUploadsTheGamesTablesAndTheServiceKeepsThem()
    {
        string device = AtMenu();
        List<string> log = RunHost(device, LoadScene(0) + "tap GameSparksDataUpdater.UpdateAll\nframes 120\n");

        int at = After(log, 0, "[Engine] Loading scene 100 'DataUpdater' (Single)");
        at = After(log, at, "tap GameSparksDataUpdater.UpdateAll");
        string[] tables = Directory.GetFiles(Path.Combine(Path.GetDirectoryName(typeof(Host).Assembly.Location), "..", "..", "..", "..", "..", "Assets", "DataTable"), "*.json");
        Assert.NotEmpty(tables);
        foreach (string table in tables)
        {
            Assert.Contains("[SSLog] Uploading table:" + Path.GetFileNameWithoutExtension(table), log.Skip(at));
            string kept = Path.Combine(device, "DataTable", Path.GetFileName(table));
            Assert.True(JsonNode.DeepEquals(JsonNode.Parse(File.ReadAllText(table)), JsonNode.Parse(File.ReadAllText(kept))), table);
        }
        NoException(log);
    }

    [Fact]
    public void TheDebugMenuAddsSoftCurrencyOnTheServiceAndTheMenuReloadsTheProfile()
    {
        string device = AtMenu();
        List<string> log = RunHost(device, DebugMenu + "type inputCurrency 250\ntap GameManagerDebugUIHandler.AddCurrency 0\nframes 10\n");

        int at = After(log, 0, "[GameSparks] request {\"@class\":\".LogEventRequest\",\"eventKey\":\"CC_UpdateCurrency\",\"currencyType\":\"sc\",\"amount\":\"250\"}");
        at = After(log, at, "Success adding currency : SoftCurrency : 250");
        Assert.Contains("\"currency1\":750", log[After(log, at, "[GameSparks] answer {\"userId\":")]);
        Assert.Equal(750, (int)Record(device)["custom"]["softCurrency"]);
        NoException(log);
    }

    [Fact]
    public void TheDebugMenuAddsXPToThePlayersClanOnTheService()
    {
        string device = AtMenu();
        List<string> log = RunHost(device, "tap UIManager.OnButtonPressed 1\nframes 60\ntap ClanScreenHandler.OnButtonPress create\nframes 5\n" +
            "type clanNameIF Red Foxes\ntap ClanCreatePopup.OnButtonPress create\nframes 20\n" + DebugMenu + "type inputClanXP 40\ntap GameManagerDebugUIHandler.AddClanXP\nframes 10\n");

        After(log, 0, "[GameSparks] request {\"@class\":\".LogEventRequest\",\"eventKey\":\"Dev_Util\"");
        Assert.Equal(40, (int)Record(device)["clan"]["clanXP"]);
        NoException(log);
    }

    [Fact]
    public void TheDebugMenuWinsEveryMissionOfTheCampaignArenasWithThreeStarsAndKeepsTheScoresPlayed()
    {
        string device = AtMenu();
        List<string> log = RunHost(device, DebugMenu + "tap GameManagerDebugUIHandler.WinAllMissions\nframes 5\n");

        // The skipped tutorial left its missions at one star; the campaign's missions are added with three.
        Assert.Contains(log, line => line.StartsWith("[GameSparks] request {\"@class\":\".LogEventRequest\",\"eventKey\":\"CC_SetPlayerProfileValue\",\"valueName\":\"campaignMissionStats\""));
        Assert.Equal("{\"m_00_001\":1,\"m_00_002\":1,\"mi_1_01\":3,\"mi_1_02\":3}", Record(device)["custom"]["campaignMissionStats"].ToJsonString());
        NoException(log);
    }

    [Fact]
    public void TheDebugMenuResetsTheAccountAndTheRestartedAppSignsInANewPlayerOnANewDeviceId()
    {
        string device = AtMenu();
        string before = (string)Record(device)["deviceId"];
        List<string> log = RunHost(device, DebugMenu + "tap GameManagerDebugUIHandler.ResetAccount\nframes 600\nshow SkipTutorialPopupHandler\n");

        string after = (string)Record(device)["deviceId"];
        Assert.NotEqual(before, after);
        int at = After(log, 0, "[GameSparks] request {\"@class\":\".LogEventRequest\",\"eventKey\":\"CC_CreateNewUser\",\"force\":\"1\"}");
        // The app restarts and signs in afresh with the new device id: a new player at the tutorial choice.
        at = After(log, at, "[Engine] Loading scene 1 'Splash' (Single)");
        at = After(log, at, "[GameSparks] request {\"@class\":\".DeviceAuthenticationRequest\",\"deviceId\":\"" + after + "\"");
        Assert.Contains("\"newPlayer\":true", log[After(log, at, "[GameSparks] answer {\"authToken\"")]);
        Assert.Equal("show SkipTutorialPopupHandler", log[After(log, at, "show SkipTutorialPopupHandler")]); // shown, not "(hidden)"
        Assert.Equal("", (string)Record(device)["custom"]["username"]);
        NoException(log);
    }

    [Fact]
    public void TheDebugMenuStartsAMatchInTheNamedSceneAgainstTheNPCTheServerNames()
    {
        List<string> log = RunHost(AtMenu(), DebugMenu + "tap GameManagerDebugUIHandler.HandleStartSpecificSinglePlayerMatch Arena1_Match\nframes 300\n");

        int at = After(log, 0, "[GameSparks] request {\"@class\":\".LogEventRequest\",\"eventKey\":\"CC_MatchWithNPC\",\"matchForChallenge\":\"0\",\"challengeId\":\"\"}");
        at = After(log, at, "[Engine] Loading scene 13 'Arena1_Match' (Single)");
        at = After(log, at, "GameManager.Instance.MatchedNPC.NPCId: bot_1_01");
        After(log, at, "Starting Match");
    }

    [Fact]
    public void TheDebugMenuListsThePlayersReplaysPlaysOneByIdAndTheLatestAndSharingWithoutAClanIsRefused()
    {
        // A match against the NPC saves its replay on the service.
        string device = AtMenu();
        RunHost(device, "tap FightScreenHandler.OnJoinGame\nframes 9000\ntap MatchOverUIHandler.ReturnToMenu\nframes 30\ntap ArenaUpPopupHandler.Close\nframes 300\n");
        JsonNode saved = Record(device)["replays"].AsArray().Single();
        string id = (string)saved["replayId"];

        List<string> log = RunHost(device, DebugMenu + "tap GameManagerDebugUIHandler.GetPlayerReplays\ntap GameManagerDebugUIHandler.TestSharingReplay " + id +
            "\ntap GameManagerDebugUIHandler.TestReplayById missing\nframes 5\ntap GameManagerDebugUIHandler.TestReplayById " + id + "\nframes 300\n");
        List<string> latest = RunHost(device, DebugMenu + "tap GameManagerDebugUIHandler.PlayLatestReplay\nframes 300\n");

        int at = After(log, 0, "[GameSparks] request {\"@class\":\".LogEventRequest\",\"eventKey\":\"CC_GetPlayersReplays\"}");
        After(log, at, "[GameSparks] answer {\"scriptData\":{\"playerReplays\":[{\"");
        // The player has no clan: the service refuses the share and the game logs it.
        Assert.Contains("Error: [SSLog] CC_ShareReplay has failed. {\"replay\":\"NO_CLAN\"}", log);
        // An unknown id runs the game's error path.
        at = After(log, at, "Error: BackendManager: There was an error when trying to get a replay with the following id: missing");
        Assert.Equal("Error: There was an error!", log[at + 1]);
        // The replay by its id, then the latest replay, each played back in its scene with the seed it was played with.
        foreach (List<string> played in new[] { log.Skip(at).ToList(), latest })
        {
            int scene = After(played, 0, "[Engine] Loading scene 13 'Arena1_Match' (Single)");
            After(played, scene, "Setting seed : " + (long)saved["usedSeed"]);
        }
        Assert.Contains(latest, line => line.StartsWith("[GameSparks] request {\"@class\":\".LogEventRequest\",\"eventKey\":\"CC_GetPlayersReplays\"}"));
    }

    [Fact]
    public void TheMatchsDebugPanelOpensStopsTheAIMovesTheClockToOvertimeAndEndsTheMatchWithoutItsAnalytics()
    {
        List<string> log = RunHost(NewDevice(), SkipTutorial + CampaignMatch + "frames 120\ntap DebugGUI.ToggleDebugMenue\nshow DebugGUI\n" +
            "tap DebugGUI.OnToggleAI\nshow DebugGUI\ntap DebugGUI.SpawnRandomUnit\ntap DebugGUI.SpawnRandomUnit\ntap DebugGUI.SpawnRandomUnit\nframes 100\nfield\ntap DebugGUI.SetTimeToEnd\nframes 200\ntap ClusterSystemTest.FindClustersForAllEntitiesOfPlayer\n" +
            "tap DebugGUI.OnEndGame\nframes 30\n");

        // The panel starts closed; its toggle opens it.
        int toggle = After(log, Index(log, "Starting Match"), "tap DebugGUI.ToggleDebugMenue");
        Assert.Equal("  Content: shown", log[toggle + 2]);
        // The label names what the next press does.
        Assert.Equal("  ToggleAIText: \"ToggleAI On\"", log.Skip(toggle).Last(l => l.StartsWith("  ToggleAIText: ")));
        // Each random unit of the AI's list stands on the field beside the AI's three buildings.
        Assert.True(After(log, "field").TakeWhile(l => l.StartsWith("  ")).Count(l => l.Contains(" Player2 ")) >= 6);
        // Five seconds before the end: overtime comes within the next 200 frames (at 30 a second).
        int overtime = After(log, After(log, toggle, "tap DebugGUI.SetTimeToEnd"), "Going into Overtime: 60");
        // The cluster tool stands in the match and works on the player's entities.
        int end = After(log, After(log, overtime, "tap ClusterSystemTest.FindClustersForAllEntitiesOfPlayer"), "tap DebugGUI.OnEndGame");
        Assert.Equal(new[] { "EndMatch has been called", "Won? False", "Match Over" }, log.Skip(end + 1).Take(3));
        // A match in which the debug panel was opened sends no analytics; the AI played nothing after it was stopped.
        Assert.Contains("Cheater", log.Skip(end));
        Assert.DoesNotContain(log, l => l.Contains("\"eventKey\":\"CC_SendAnalyticsData\""));
        Assert.DoesNotContain(log.Skip(toggle), l => l.StartsWith("Played Card: ") || l.StartsWith("Exception: ") || l.StartsWith("tap: "));
    }

    [Fact]
    public void TheEntityTestSceneFromTheDebugMenuStartsSeededWithNoEntityToDestroy()
    {
        List<string> log = RunHost(AtMenu(), LoadScene(1) + "tap EntityIntegrationTest.DestroyLoadedUnit\n");

        int at = After(log, 0, "[Engine] Loading scene 101 'EntityIntegrationTest' (Single)");
        at = After(log, at, "Setting seed : ");
        at = After(log, at, "tap EntityIntegrationTest.DestroyLoadedUnit");
        Assert.Equal("Cannot destroy entity. Entity has not been created and is null!", log[at + 1]);
        NoException(log);
    }
}
