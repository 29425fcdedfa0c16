using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;
using static HostRun;

// The match jobs, run from the start by taps in the host, and the rules the match rests on: the outcome from
// the battle points, the battle-point calculators and the match conditions.
public class MatchJobTests
{
    /// <summary>Runs the host on the device; on a new device that skipped the tutorial when none is given.</summary>
    static List<string> RunHost(string input, string device = null)
    {
        return device == null ? HostRun.RunHost(NewDevice(), SkipTutorial + input) : HostRun.RunHost(device, input);
    }

    [Fact]
    public void TheMenusConditionalHintsAreMarkedDoneAtTheServiceAndComeBackOnTheNextStart()
    {
        string device = NewDevice();
        List<string> first = HostRun.RunHost(device, SkipTutorial + NameAndClanHints);
        List<string> second = HostRun.RunHost(device, "");

        Assert.Contains(first, line => line.Contains("\"eventKey\":\"CC_UpdateConditionalTutorial\",\"tutorialID\":\"ct_005\",\"played\":\"1\""));
        Assert.Contains(first, line => line.Contains("\"eventKey\":\"CC_UpdateConditionalTutorial\",\"tutorialID\":\"ct_006\",\"played\":\"1\""));
        int asked = second.FindIndex(line => line.Contains("\"eventKey\":\"CC_GetAllCompletedConditionalTutorials\""));
        Assert.Contains(second.Skip(asked), line => line.StartsWith("[GameSparks] answer {\"scriptData\":{\"result\":[\"ct_005\",\"ct_006\"]}"));
    }

    const string Mission = "tap FightScreenHandler.OnStartSinglePlayer\nframes 60\ntap CampaingMapUIHandler.ShowMissionDetails\n" +
        "tap MissionInfoPopupHandler.OnButtonPress confirm\nframes 300\n";

    /// <summary>The player takes a card of the hand and puts the finger down on the field there, where its units are dropped.</summary>
    static string Drop(int card, string at)
    {
        return "tap PlayerCardsHandler.CardClicked " + card + "\ntouch down " + at + "\nframes 2\ntouch up\nframes 3\nshow CommandoPointsBar\nfield\n";
    }

    /// <summary>The units the first "field" line after the given line printed.</summary>
    static List<string> Field(List<string> log, int from)
    {
        int at = log.FindIndex(from + 1, l => l == "field");
        Assert.True(at > from, "no field after line " + from);
        return log.Skip(at + 1).TakeWhile(l => l.StartsWith("  ud_")).ToList();
    }

    [Fact]
    public void CardsDroppedOnTheFieldSpawnTheirUnitsForTheirEnergyAndTheAIsUnitsTakeTheTowersAndTheHQ()
    {
        string device = NewDevice();
        List<string> log = RunHost(SkipTutorial + Mission + "tree IngameUI\ntree PlayerCardsHandler\nfield\nshow CommandoPointsBar\n" + Drop(0, "-6 -7") + Drop(1, "6 -7") + Drop(2, "0 -7") + "frames 600\nfield\n" +
            "frames 3000\nshow IngameUI\nfield\ntap MatchOverUIHandler.ReturnToMenu\nframes 300\n", device);

        // Both sides' headquarters and towers stand when the match begins; the player has full energy.
        int at = After(log, 0, "Starting Match");
        Assert.Equal(new[] { "  ud_0_01 Player1 (0.0, -14.0) 3000 Idle", "  ud_0_02 Player1 (-6.0, -10.0) 1500 Idle", "  ud_0_02 Player1 (6.0, -10.0) 1500 Idle",
            "  ud_0_01 Player2 (0.0, 14.0) 3000 Idle", "  ud_0_02 Player2 (-6.0, 10.0) 1500 Idle", "  ud_0_02 Player2 (6.0, 10.0) 1500 Idle" }, Field(log, at).Take(6));
        Assert.Equal("\"10\"", Shown(log, "field", "commandoPointTF"));
        // Each commander's panel names its player; the first card of the hand shows the three energy it takes.
        Assert.Equal(new[] { "      PlayerName:  - 1", "      PlayerName: Outpost Bot - 1" }, After(log, "tree IngameUI").Where(l => l.StartsWith("      PlayerName")).Take(2));
        Assert.Equal("      CardCosts: 3", After(log, "tree PlayerCardsHandler").First(l => l.StartsWith("      CardCosts")));
        // The first card's three riflemen stand around the drop point for three energy, the second's sniper for four.
        at = After(log, at, "touch down -6 -7");
        Assert.Equal("\"7\"", Shown(log, "touch down -6 -7", "commandoPointTF"));
        Assert.Equal(new[] { "  ud_1_01 Player1 (-7.0, -7.0) 300 Deploying", "  ud_1_01 Player1 (-6.0, -7.0) 300 Deploying",
            "  ud_1_01 Player1 (-5.0, -7.0) 300 Deploying" }, Field(log, at).Where(u => u.Contains(" Player1 (") && u.StartsWith("  ud_1")));
        at = After(log, at, "touch down 6 -7");
        Assert.Equal("\"3\"", Shown(log, "touch down 6 -7", "commandoPointTF"));
        Assert.Contains("  ud_1_05 Player1 (6.0, -7.0) 280 Deploying", Field(log, at));
        // The third card costs more than the three left: the game refuses it, and no unit comes.
        at = After(log, at, "touch down 0 -7");
        Assert.Equal("\"3\"", Shown(log, "touch down 0 -7", "commandoPointTF"));
        List<string> dropped = Field(log, at).Where(u => u.Contains(" Player1 (") && u.StartsWith("  ud_1")).ToList();
        Assert.Equal(4, dropped.Count);
        // Twenty seconds on, they no longer all stand unhurt where they came: they walk their lane, fight and fall.
        at = After(log, at, "field");
        List<string> later = Field(log, at);
        Assert.False(dropped.All(u => later.Any(l => l.StartsWith(u.Substring(0, u.LastIndexOf(' ') + 1)))));
        // The AI's units take the towers and the headquarters, which ends the match lost.
        at = After(log, at, "Match definition says immedaite win condition met! End Game.");
        Assert.Equal(new[] { "EndMatch has been called", "Won? False" }, log.Skip(at + 1).Take(2));
        at = After(log, at, "[GameSparks] request {\"@class\":\".LogEventRequest\",\"eventKey\":\"CC_SendAnalyticsData\"");
        Assert.Contains("\"opponentscore\":3", log[at]);
        // The analytics send counts each deck card's plays: the two dropped cards once, the refused and the unused never.
        Assert.Equal("{\"ud_1_01\":1,\"ud_1_02\":0,\"ud_1_03\":0,\"ud_1_04\":0,\"ud_1_05\":1}", Record(device)["events"]["CC_SendAnalyticsData"]["cardsplayed"].ToJsonString());
        Assert.Equal("\"3\"", Shown(log, "show IngameUI", "BattlePointCounterP2"));
        List<string> end = Field(log, log.IndexOf("show IngameUI"));
        Assert.DoesNotContain(end, u => u.StartsWith("  ud_0_01 Player1 "));
        Assert.True(end.Count(u => u.StartsWith("  ud_0_02 Player1 ")) < 2, "a tower of the player's fell");
        at = After(log, at, "[Engine] Loading scene 12 'ReturnFromMatch'");
        After(log, at, "[Engine] Loading scene 10 'MissionMapScene'");
        NoException(log);
    }

    [Fact]
    public void ThePlayersUnitsPushingTheLeftLaneMeetTheAIsDefenceInThatLane()
    {
        // The debug panel holds the AI back and gives the player free energy while three cards' units walk the left lane.
        List<string> log = RunHost(Mission + "tap DebugGUI.OnToggleAI\ntap DebugGUI.SetUnlimitedEnergy 0\n" + Drop(0, "-6 -5") + Drop(0, "-6 -5") +
            Drop(0, "-6 -5") + "frames 600\nfield\ntap DebugGUI.OnToggleAI\n" + string.Concat(Enumerable.Repeat("frames 10\nfield\n", 10)));

        // They reach the AI's left tower; the AI, back, answers there with its defence card, the sniper.
        int back = log.FindLastIndex(l => l == "tap DebugGUI.OnToggleAI");
        Assert.Contains(Field(log, log.LastIndexOf("field", back) - 1), u => u.StartsWith("  ud_0_02 Player2 (-6.0, 10.0) ") && u.EndsWith(" Attacking"));
        List<string> defence = log.Skip(back).Where(u => u.StartsWith("  ud_1_05 Player2 (")).ToList();
        Assert.NotEmpty(defence);
        Assert.All(defence, u => Assert.StartsWith("  ud_1_05 Player2 (-6.0, ", u));
    }

    [Fact]
    public void AMissionWonByDestroyingTheEnemyHeadquartersGivesItsStarsAndRewardsAndSendsTheProgress()
    {
        // The match's debug panel destroys the enemy's headquarters at once, through its health.
        string device = NewDevice();
        List<string> log = RunHost(SkipTutorial + Mission + "tap DebugGUI.OnWinGame\nframes 60\ntap MatchOverUIHandler.ReturnToMenu\nframes 100\n" +
            string.Concat(Enumerable.Repeat("tap LuckyBoxLootDisplayHandler.OnClick\nframes 40\n", 7)) + "frames 200\n", device);

        int at = After(log, 0, "tap DebugGUI.OnWinGame");
        Assert.Equal(new[] { "Match definition says immedaite win condition met! End Game.", "EndMatch has been called", "Won? True" }, log.Skip(at + 1).Take(3));
        at = After(log, at, "[GameSparks] request {\"@class\":\".LogEventRequest\",\"eventKey\":\"CC_SendAnalyticsData\"");
        Assert.Contains("\"playerscore\":3,\"opponentscore\":0", log[at]);
        // Its three stars bring the mission's rewards in a box, then the progress is sent and the map comes back.
        at = After(log, at, "[Engine] Loading scene 3 'LuckyBoxScene' (Additive)");
        at = After(log, at, "[GameSparks] request {\"@class\":\".LogEventRequest\",\"eventKey\":\"CC_UpdateCampaignProgress\",\"missionName\":\"mi_1_01\",\"missionProgress\":\"3\"}");
        After(log, at, "[Engine] Loading scene 10 'MissionMapScene'");
        JsonNode record = JsonNode.Parse(File.ReadAllText(Path.Combine(device, "GameSparksStandIn.json")));
        Assert.Equal(3, (int)record["custom"]["campaignMissionStats"]["mi_1_01"]);
        // The box's rolled contents take five to seven taps; a tap after it is gone finds none.
        Assert.DoesNotContain(log, line => line.Contains("Exception") || (line.StartsWith("tap: ") && line != "tap: no live LuckyBoxLootDisplayHandler"));
    }

    [Fact]
    public void ANewPlayersMultiplayerMatchAgainstTheNPCTheServerNamesIsWonForTrophiesAndABox()
    {
        string device = NewDevice();
        List<string> log = RunHost(SkipTutorial + "tap FightScreenHandler.OnJoinGame\nframes 420\ntap DebugGUI.OnWinGame\nframes 60\n" +
            "tap MatchOverUIHandler.ReturnToMenu\nframes 30\ntap ArenaUpPopupHandler.Close\nframes 300\n", device);

        // Fewer than four multiplayer matches: the loading screen waits, then asks the server for an NPC.
        int at = After(log, 0, "[Engine] Loading scene 11 'LoadToMatchScene' (Additive)");
        at = After(log, at, "[GameSparks] request {\"@class\":\".LogEventRequest\",\"eventKey\":\"CC_MatchWithNPC\",\"matchForChallenge\":\"0\"");
        at = After(log, at, "[Engine] Scene Arena1_Match requested (Single)");
        // Before it begins the server names the box a win brings and the trophies the player holds.
        After(log, at, "[GameSparks] answer {\"scriptData\":{\"boxId\":\"lb_1\"}");
        After(log, at, "[GameSparks] request {\"@class\":\".LogEventRequest\",\"eventKey\":\"CC_PreMatchTrophyUpdate_V2\",\"otherPlayerTrophies\":\"0\",\"matchType\":\"2\",\"npcId\":\"bot_1_01\"}");
        // The bot plays the deck of its row in multiplayerBotData.
        at = After(log, at, "GameManager.Instance.MatchedNPC.NPCId: bot_1_01");
        at = After(log, at, "Played Card: ud_1_0");
        at = After(log, at, "Won? True");
        // A win (1) of a vs-NPC match (type 2) with the headquarters taken (3 battle points): 20 trophies and 5 a point.
        at = After(log, at, "[GameSparks] request {\"@class\":\".LogEventRequest\",\"eventKey\":\"CC_UpdateMatchResult_V2\",\"win\":1,\"enemyTrophies\":0,\"towers\":3,\"matchType\":2,\"npcId\":\"bot_1_01\"");
        at = After(log, at, "[SSLog] PostMatchResult is done.  enemyTrophies: 0 earned: 35");
        at = After(log, at, "[GameSparks] request {\"@class\":\".LogEventRequest\",\"eventKey\":\"CC_UpdateLeaderboardScore\",\"trophies\":35}");
        at = After(log, at, "[Engine] Loading scene 12 'ReturnFromMatch'");
        at = After(log, at, "[GameSparks] request {\"@class\":\".LogEventRequest\",\"eventKey\":\"CC_SaveReplayForPlayer\"");
        at = After(log, at, "tap ArenaUpPopupHandler.Close");
        at = After(log, at, "[GameSparks] request {\"@class\":\".LogEventRequest\",\"eventKey\":\"CC_CollectMultiplayerLuckyBox\"");
        After(log, at, "[Engine] Loading scene 2 'IntroScene'");
        // The record keeps the trophies, and the box the server named lies locked in the first empty slot.
        JsonNode profile = JsonNode.Parse(File.ReadAllText(Path.Combine(device, "GameSparksStandIn.json")))["custom"];
        Assert.Equal(35, (int)profile["trophies"]);
        Assert.Equal("lb_1", (string)profile["luckyBoxInventory"][1]["luckyBoxID"]);
        NoException(log);

        // The next session's match is lost: the service keeps both sessions' played and won counts.
        RunHost("tap FightScreenHandler.OnJoinGame\nframes 420\ntap DebugGUI.OnLoseGame\nframes 60\ntap MatchOverUIHandler.ReturnToMenu\nframes 300\n", device);
        JsonNode counts = JsonNode.Parse(File.ReadAllText(Path.Combine(device, "GameSparksStandIn.json")))["playerDataCollection"];
        Assert.Equal((2, 1), ((int)counts["numMultiplayerMatchesPlayed"], (int)counts["numMultiplayerMatchesWon"]));
    }

    [Fact]
    public void TheTutorialMatchRunsItsScriptedStepsAndRestartsAfterALoss()
    {
        const string Tap = "tap DialogUIHandler.ProcessNextStep DialogBoxUIElementHandler";
        List<string> log = RunHost("tap SkipTutorialPopupHandler.OnOkBtnClicked\nframes 400\n" + Tap + "\nframes 60\ntap DebugGUI.OnLoseGame\nframes 200\n" +
            Tap + "\nframes 5\n", NewDevice());

        int at = After(log, 0, "[Engine] Loading scene 13 'Arena1_Match' (Single)");
        at = After(log, at, "Starting Match");
        // The pause ran first; the instructor's box waits for the player's tap, then the energy, the indicator
        // and the resume follow in order.
        at = After(log, at, "Activating action with type: ShowDialogForNUFStep");
        at = After(log, at, Tap);
        at = After(log, at, "Activating action with type: SetPlayerEnergy");
        at = After(log, at, "Activating action with type: ShowIndicator");
        at = After(log, at, "Activating action with type: ResumeMatch");
        // The player's headquarters falls (the match's debug panel destroys it): the match is lost.
        at = After(log, at, "tap DebugGUI.OnLoseGame");
        at = After(log, at, "Won? False");
        // The indicators are hidden, then the match restarts.
        at = After(log, at, "Activating action with type: RestartMatch");
        at = After(log, at, "[Engine] Loading scene 12 'ReturnFromMatch'");
        at = After(log, at, "[Engine] Loading scene 13 'Arena1_Match' (Single)");
        at = After(log, at, "Activating action with type: ShowDialogForNUFStep");
        at = After(log, at, Tap);
        After(log, at, "Activating action with type: SetPlayerEnergy");
    }

    [Fact]
    public void AWonTutorialMissionLeadsThroughTheTutorialMenuToTheNextAndTheLastOneToTheMainMenu()
    {
        // A tutorial match is won once its instructor's box is read; its box takes five to seven taps.
        string win = "tap DialogUIHandler.ProcessNextStep DialogBoxUIElementHandler\nframes 60\ntap DebugGUI.OnWinGame\nframes 60\n" +
            "tap MatchOverUIHandler.ReturnToMenu\nframes 100\n" + string.Concat(Enumerable.Repeat("tap LuckyBoxLootDisplayHandler.OnClick\nframes 40\n", 7)) + "frames 200\n";
        string device = NewDevice();
        List<string> log = HostRun.RunHost(device, "tap SkipTutorialPopupHandler.OnOkBtnClicked\nframes 400\n" + win +
            "tree TutorialDialogueBoxHandler\ntap TutorialUIManager.GoToDeckScreen\ntap TutorialUIManager.OnTutorialButtonPressed btnDeck\nframes 90\n" +
            "tree TutorialDialogueBoxHandler\ntap TutorialUIManager.GoToCampaignMap\ntap TutorialUIManager.OnTutorialButtonPressed btnMap\nframes 30\n" +
            "tap CampaingMapUIHandler.ShowMissionDetails\nshow MissionInfoPopupHandler\ntap MissionInfoPopupHandler.OnButtonPress confirm\nframes 300\n" + win +
            "tap InputField.set_text Bob1\ntap EnterNamePopup.OnEditComplete\ntap EnterNamePopup.SetPlayerName\nframes 30\ntree TalkingHeadUIPopupHandler\n");

        // The first tutorial mission is won and kept; the tutorial isn't complete, so its menu comes next.
        int at = After(log, 0, "[DeltaDNA] Record tutorialMatchBegin {tutorialMatchNumber=1}");
        at = After(log, at, "Won? True");
        at = After(log, at, "[DeltaDNA] Record tutorialMatchEnd {tutorialMatchNumber=1, success=1}");
        at = After(log, at, "[GameSparks] request {\"@class\":\".LogEventRequest\",\"eventKey\":\"CC_UpdateCampaignProgress\",\"missionName\":\"m_00_001\"");
        at = After(log, at, "[Engine] Loading scene 9 'TutorialScene' (Single)");
        // Its first phase sends the player to the deck, then back to the map, and ends there.
        at = After(log, at, "tree TutorialDialogueBoxHandler");
        Assert.Equal("    TxtMsgContent: Open your deck to see your cards.", log[at + 2]);
        at = After(log, at + 1, "tree TutorialDialogueBoxHandler");
        Assert.Equal("    TxtMsgContent: Now back to the map for your next mission.", log[at + 2]);
        at = After(log, at, "Warning: END OF CURRENT NUF PHASE");
        // The map offers the next tutorial mission; won, it completes the tutorial and the main menu follows.
        Assert.Equal("\"Drill\"", Shown(log, "show MissionInfoPopupHandler", "missionNameTF"));
        at = After(log, at, "[Engine] Loading scene 13 'Arena1_Match' (Single)");
        at = After(log, at, "[DeltaDNA] Record tutorialMatchBegin {tutorialMatchNumber=2}");
        at = After(log, at, "Won? True");
        at = After(log, at, "[DeltaDNA] Record tutorialMatchEnd {tutorialMatchNumber=2, success=1}");
        at = After(log, at, "[GameSparks] request {\"@class\":\".LogEventRequest\",\"eventKey\":\"CC_UpdateCampaignProgress\",\"missionName\":\"m_00_002\"");
        at = After(log, at, "[Engine] Loading scene 2 'IntroScene' (Single)");
        // Once named, the player is told the training is over, in the talking head's own box.
        Assert.StartsWith("      TxtMsgContent: Well done", log[After(log, at, "tree TalkingHeadUIPopupHandler") + 3]);
        Assert.DoesNotContain(log.Skip(at), l => l.StartsWith("[Engine] Loading scene 9 "));
        Assert.Equal("{\"m_00_001\":3,\"m_00_002\":3}", JsonNode.Parse(File.ReadAllText(Path.Combine(device, "GameSparksStandIn.json")))["custom"]["campaignMissionStats"].ToJsonString());
        Assert.DoesNotContain(log, line => line.Contains("Exception") || (line.StartsWith("tap: ") && line != "tap: no live LuckyBoxLootDisplayHandler"));
    }

    [Fact]
    public void AReplayIsSavedListedAndPlayedBackWithItsSeedAndItsCardsInOrder()
    {
        string device = NewDevice();
        List<string> match = RunHost(SkipTutorial + "tap FightScreenHandler.OnJoinGame\nframes 420\n" + Drop(0, "-6 -7") +
            "frames 200\nfield\ntap DebugGUI.OnWinGame\nframes 60\ntap MatchOverUIHandler.ReturnToMenu\nframes 30\ntap ArenaUpPopupHandler.Close\nframes 300\n", device);
        string seed = match.First(l => l.StartsWith("Setting seed : "));
        List<string> played = match.Where(l => l.StartsWith("Played Card: ")).Select(l => l.Split(' ')[2]).ToList();
        int at = After(match, 0, "touch down -6 -7");
        string dropped = Field(match, at).Single(u => u.Contains(" Player1 (-6.0, -7.0) "));
        // The bot's units killed it before the enemy's headquarters fell.
        Assert.DoesNotContain(Field(match, After(match, at, "field")), u => u.StartsWith(dropped.Substring(0, dropped.IndexOf(')') + 1)));

        // The returning player opens the replay from the replay list and speeds it up.
        List<string> log = RunHost("frames 30\ntap ReplayLogEntryUIHandler.HandleReplayButtonClicked\nframes 100\n" +
            "tap ReplayControlUIHanlder.SetPlaybackSpeed 4\nframes 70\nfield\nframes 60\nfield\n", device);
        at = After(log, 0, "[GameSparks] answer {\"scriptData\":{\"playerReplays\":[{");
        at = After(log, at, "[Engine] Loading scene 13 'Arena1_Match' (Single)");
        at = After(log, at, seed);
        at = After(log, at, "Starting Match");
        // The bot's cards come back in order, and the player's card at its drop point.
        List<string> field = Field(log, at);
        List<string> replayed = field.Where(u => u.StartsWith("  ud_1") && u.Contains(" Player2 (")).Select(u => u.Split(' ')[2]).Distinct().ToList();
        Assert.NotEmpty(replayed);
        Assert.Equal(played.Distinct().Take(replayed.Count), replayed);
        Assert.Contains(field, u => u.StartsWith(dropped.Substring(0, dropped.IndexOf(')') + 1)));
        // Then the dropped unit dies and the enemy's headquarters falls, as in the match: the replay is won.
        at = After(log, at, "Won? True");
        List<string> end = Field(log, at);
        Assert.DoesNotContain(end, u => u.StartsWith(dropped.Substring(0, dropped.IndexOf('('))) || u.StartsWith("  ud_0_01 Player2 "));
        Assert.DoesNotContain(log, l => l.Contains("MatchReplayPlayer"));
    }

    [Fact]
    public void AnEmoteSentInTheMatchGoesThroughTheSyncedInputAndShowsInThePlayersTextBox()
    {
        List<string> log = RunHost("tap FightScreenHandler.OnJoinGame\nframes 600\ntap MatchChatHandler.ToggleMsgButtonGroup\nshow MatchChatHandler\n" +
            "tap MatchChatHandler.SendPlayerMessage 2\nframes 5\nshow MatchChatHandler\ntree MatchChatHandler\n");

        int at = After(log, 0, "Starting Match");
        // The vs-NPC match shows the chat; its toggle opens the message buttons.
        at = After(log, at, "show MatchChatHandler");
        Assert.Equal(new[] { "  MessagesGroup: shown", "  BtnMessageBoxToggle: takes taps" }, log.Skip(at + 1).Take(2));
        // The third message is queued as 3 and comes back on the next synced tick for the local player's slot.
        at = After(log, at, "tap MatchChatHandler.SendPlayerMessage 2");
        at = After(log, at, "Message received: Player1 2");
        at = After(log, at, "show MatchChatHandler");
        Assert.Equal("  MessagesGroup: hidden", log[at + 1]);
        List<string> tree = log.Skip(After(log, at, "tree MatchChatHandler")).TakeWhile(l => l != "quit").ToList();
        int box = tree.IndexOf("    TextBoxPlayer1");
        Assert.Equal("      TxtTextBoxContent: Good luck!", tree[box + 1]);
        Assert.Equal("      TxtTextBoxContent", tree[tree.IndexOf("    TextBoxPlayer2") + 1]);
    }

    [Fact]
    public void AClanMemberSharesAReplayWithAMessageAndItPlaysFromTheClansNews()
    {
        // The player is named and leads a clan of one whose level-up was seen (as the record and the device hold it).
        string device = NewPlayer(SkipTutorial, record =>
        {
            string me = (string)record["playerId"];
            record["custom"]["username"] = "Alice";
            record["custom"]["clanID"] = "cl_home";
            record["clan"] = JsonNode.Parse("{\"clanID\":\"cl_home\",\"clanName\":\"Home Guard\",\"ownerID\":\"" + me + "\",\"emblemID\":1," +
                "\"maxPlayerCount\":50,\"clanXP\":0,\"clanAbilities\":1,\"clanCurrency\":0,\"clanRoles\":{\"idList\":[[\"" + me + "\"],[],[],[]]}," +
                "\"members\":[\"" + me + "\"],\"news\":[]}");
        });
        string prefs = Path.Combine(device, "PlayerPrefs.json");
        JsonNode devicePrefs = JsonNode.Parse(File.ReadAllText(prefs));
        devicePrefs["clanLevelUpPopupShowenAtLevel"] = 1;
        File.WriteAllText(prefs, devicePrefs.ToJsonString());
        List<string> match = RunHost("tap FightScreenHandler.OnJoinGame\nframes 420\ntap DebugGUI.OnLoseGame\nframes 60\n" +
            "tap MatchOverUIHandler.ReturnToMenu\nframes 30\ntap ArenaUpPopupHandler.Close\nframes 300\n", device);
        string seed = match.First(l => l.StartsWith("Setting seed : "));

        List<string> log = RunHost("frames 30\ntap UIManager.OnButtonPressed 2\nframes 60\ntree ReplayScreenHandler\ntap ReplayLogEntryUIHandler.OnShareReplay\nframes 5\n" +
            "show ShareReplayPopupHandler\ntype IPMessage Watch this\ntap ShareReplayPopupHandler.ShareReplay\nframes 10\n" +
            "tap UIManager.OnButtonPressed 1\nframes 60\ntree ClanNewsDisplay\ntap ClanShareReplayNewsEntry.ShowReplay\nframes 200\n", device);
        // The replay list shows the replay once, with each side's name and battle points.
        List<string> list = log.Skip(log.IndexOf("tree ReplayScreenHandler")).TakeWhile(l => !l.StartsWith("tap ")).ToList();
        Assert.Single(list, l => l == "      ReplayLogEntryPrefab");
        Assert.Contains("          TxtName: Alice", list);
        Assert.Equal(2, list.Count(l => l.StartsWith("          TxtBattlePoints: ")));
        int at = After(log, 0, "show ShareReplayPopupHandler");
        Assert.Equal(new[] { "  TxtPlayerName: \"Alice\"", "  TxtEnemyName: \"Sparring Bot\"" }, log.Skip(at + 1).Take(2));
        at = After(log, at, "[GameSparks] request {\"@class\":\".LogEventRequest\",\"eventKey\":\"CC_ShareReplay\",\"replayId\":\"");
        string replayId = log[at].Split("\"replayId\":\"")[1].Split('"')[0];
        Assert.EndsWith("\"message\":\"Watch this\"}", log[at]);
        // The clan's chat gets it at once, as it gets a chat message.
        Assert.True(After(log, at, "GameSparks.Api.Messages.TeamChatMessage") < log.IndexOf("tap UIManager.OnButtonPressed 1"));
        // The clan's news holds the shared replay with the players' names and the message.
        at = After(log, at, "tree ClanNewsDisplay");
        List<string> news = log.Skip(log.IndexOf("    scrollerContent", at)).TakeWhile(l => !l.StartsWith("tap ")).ToList();
        Assert.Equal(new[] { "      clanShareReplayNewsEntry", "        TxtPlayerName: Alice", "        TxtEnemyName: Sparring Bot",
            "        TxtMessageName: Watch this", "        headerTF: Shared Replay Header" }, news.Skip(1).Take(5));
        // Its entry asks for the replay by its id and plays it back with the match's seed.
        at = After(log, at, "[GameSparks] request {\"@class\":\".LogEventRequest\",\"eventKey\":\"CC_GetReplayWithId\",\"replayId\":\"" + replayId + "\"}");
        at = After(log, at, "[Engine] Loading scene 13 'Arena1_Match' (Single)");
        at = After(log, at, seed);
        After(log, at, "Starting Match");
        Assert.DoesNotContain(log, l => l.Contains("Exception"));
    }
}

// Rules of the match, through the game's own classes on plain players.
public class MatchRuleTests : MatchRuleTestBase
{
    public MatchRuleTests()
    {
        level.Players = new List<Player> { NewPlayer(PlayerSlot.Player1), NewPlayer(PlayerSlot.Player2) };
    }

    static Player NewPlayer(PlayerSlot slot)
    {
        return new Player { Slot = slot, BaseEntitites = new List<Entity>() };
    }

    static Entity Building(string id)
    {
        GameObject go = new GameObject(id);
        go.SetActive(false);
        Entity entity = go.AddComponent<Entity>();
        entity.EntityId = id;
        return entity;
    }

    [Theory]
    [InlineData(PlayerSlot.Player1, 2, 1, MatchResultType.Win, true)]
    [InlineData(PlayerSlot.Player1, 1, 3, MatchResultType.Lose, false)]
    [InlineData(PlayerSlot.Player1, 2, 2, MatchResultType.Draw, false)]
    [InlineData(PlayerSlot.Player2, 2, 1, MatchResultType.Lose, false)]
    public void TheOutcomeComparesTheLocalPlayersBattlePointsWithTheOthers(PlayerSlot local, int points1, int points2, MatchResultType result, bool won)
    {
        GameManager.Instance.LocalPlayerFaction = local;
        level.Player1.BattlePointsCount = points1;
        level.Player2.BattlePointsCount = points2;

        typeof(Level).GetMethod("DetermineOutcome", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(level, null);

        MatchResult outcome = GameManager.Instance.LastMatchResult;
        Assert.Equal(result, outcome.Result);
        Assert.Equal(won, outcome.PlayerWon);
        Assert.Equal(local == PlayerSlot.Player1 ? points1 : points2, outcome.LocalPlayerBattlePoints);
    }

    [Fact]
    public void TowersScoreOnePointEachForTheirDestroyerAndADestroyedBaseScoresThree()
    {
        level.Player1.BaseEntitites.AddRange(new[] { Building("ud_0_01"), Building("ud_0_02") });
        level.Player2.BaseEntitites.AddRange(new[] { Building("ud_0_01"), Building("ud_0_02"), Building("ud_0_02") });
        BattlePointHandler handler = new BattlePointHandler();
        handler.Setup(BattlePointCalculatorType.DestroyedTowers);

        handler.UpdatePlayerBattlePoints();
        Assert.Equal(new[] { 0, 1 }, new[] { level.Player1.BattlePointsCount, level.Player2.BattlePointsCount });

        level.Player1.BaseDestroyed = true;
        handler.UpdatePlayerBattlePoints();
        Assert.Equal(new[] { 0, 3 }, new[] { level.Player1.BattlePointsCount, level.Player2.BattlePointsCount });
    }

    [Fact]
    public void ConqueredBuildingsScoreForTheirHolderWhileTheEnemyBaseStands()
    {
        level.Player1.BaseEntitites.AddRange(new[] { Building("ud_0_01"), Building("ud_7_01"), Building("ud_7_02_1"), Building("ud_7_04") });
        level.Player2.BaseEntitites.Add(Building("ud_7_02_2"));
        BPCalc_ConqueredEntities calculator = new BPCalc_ConqueredEntities();

        Assert.Equal(2, calculator.CalculateBattlePointsForPlayer(PlayerSlot.Player1));
        Assert.Equal(1, calculator.CalculateBattlePointsForPlayer(PlayerSlot.Player2));
        level.Player1.BaseDestroyed = true;
        Assert.Equal(3, calculator.CalculateBattlePointsForPlayer(PlayerSlot.Player2));
    }

    [Fact]
    public void ConditionsReadTheTowerCountsAndADestroyedBaseWinsAtOnce()
    {
        MatchDefinition definition = new MatchDefinition
        {
            ImmediateWinConditionSelection = new MatchConditionDefinition { ConditionType = MatchConditionType.PlayerBaseDestroyed },
            GoToOvertimeConditionSelection = new MatchConditionDefinition { ConditionType = MatchConditionType.PlayersEqualAmountOfBunkers },
            OvertimeWinConditionSelection = new MatchConditionDefinition { ConditionType = MatchConditionType.PlayerHasMoreBunkers }
        };
        int immediate = 0;
        int overtime = 0;
        definition.OnImmediateWinConditionFullfilled += () => immediate++;
        definition.OnOvertimeWinConditionFullfilled += () => overtime++;
        definition.Setup(level.Player1, level.Player2);

        Assert.True(definition.GoToOvertimeConditionFullfilled);
        level.Player2.HandleBunkerDestroyed(Building("ud_0_02"));
        Assert.False(definition.GoToOvertimeConditionFullfilled);
        Assert.Equal(new[] { 0, 1 }, new[] { immediate, overtime });

        level.Player1.HandleBaseDestroyed(Building("ud_0_01"));
        Assert.Equal(new[] { 1, 2 }, new[] { immediate, overtime });
    }

    /// <summary>Raises one of the level's events, as the level does when a card is played or an entity made.</summary>
    void Raise(string name, params object[] args)
    {
        ((System.Delegate)typeof(Level).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(level)).DynamicInvoke(args);
    }

    [Fact]
    public void TheRecorderKeepsCardPlaysAndKillsInTheOrderTheyHappenWithTheMatchTime()
    {
        Warzone.Systems.Stopwatch clock = new Warzone.Systems.Stopwatch();
        typeof(Level).GetField("TotalTimeWatch", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(level, clock);
        GameObject go = new GameObject("unit");
        Entity unit = go.AddComponent<Entity>();
        go.AddComponent<PhotonView>().viewID = 1007;
        unit.Model = go.AddComponent<EntityModel>();
        typeof(EntityModel).GetProperty("OwnEntity").SetValue(unit.Model, unit);
        unit.Model.CurrentHealth = 10;
        MatchSessionRecorder recorder = new MatchSessionRecorder();
        recorder.Setup();
        recorder.ReadyForNewMatch();

        clock.TimePassedSinceStart = 2.5f;
        Raise("OnPlayerUsedCard", new MatchSessionRecorder.CardPlayActionConfig { CardId = "ud_1_01", CardLevel = 2, SpawnPosition = new Vector3(-6f, 6f, 3f), PlayerSlot = PlayerSlot.Player2 });
        Raise("OnEntityCreated", unit, null);
        clock.TimePassedSinceStart = 4f;
        unit.Model.SyncSetHealth(4f, 0f, false);
        clock.TimePassedSinceStart = 7f;
        unit.Model.SyncSetHealth(-3f, 0f, false);
        clock.TimePassedSinceStart = 9f;
        Raise("OnPlayerUsedCard", new MatchSessionRecorder.CardPlayActionConfig { CardId = "ud_1_03", CardLevel = 1, SpawnPosition = new Vector3(1f, -4f, 0f), PlayerSlot = PlayerSlot.Player1 });

        // A hit that leaves the unit standing is not kept; the one that drops it to zero is, by its view id.
        Assert.Equal(new[] { "CardPlay 2.5 ud_1_01 2 Player2 -6,6 -1", "EntityKill 7  -1 Neutral - 1007", "CardPlay 9 ud_1_03 1 Player1 1,-4 -1" },
            recorder.RecordedActions.Select(a => a.Type + " " + a.TimeActionWasPerformed + " " + a.PlayedCardId + " " + a.LevelPlayedOn + " " + a.SlotPlayingCard + " " +
                (a.SpawnPosition == null ? "-" : a.SpawnPosition.x + "," + a.SpawnPosition.y) + " " + a.EntityPhotonViewId));
        recorder.Cleanup();
    }

    [Theory]
    [InlineData(MatchConditionType.PlayerOwnsAmountOfConqueredTowers, 2, 1, 2, true)]
    [InlineData(MatchConditionType.PlayerOwnsAmountOfConqueredTowers, 1, 1, 2, false)]
    [InlineData(MatchConditionType.BothPlayersLessThanAmountConqueredTowers, 1, 1, 2, true)]
    [InlineData(MatchConditionType.BothPlayersLessThanAmountConqueredTowers, 2, 0, 2, false)]
    [InlineData(MatchConditionType.PlayersEqualAmountOfConqueredTowers, 1, 1, 0, true)]
    [InlineData(MatchConditionType.PlayerHasMoreConqueredTowers, 1, 1, 0, false)]
    public void ConquestConditionsCountTheNeutralBuildingsEachPlayerHolds(MatchConditionType type, int owned1, int owned2, int reference, bool met)
    {
        MatchDefinition definition = new MatchDefinition
        {
            ImmediateWinConditionSelection = new MatchConditionDefinition { ConditionType = type, ReferenceValue1 = reference },
            GoToOvertimeConditionSelection = new MatchConditionDefinition { ConditionType = MatchConditionType.Never },
            OvertimeWinConditionSelection = new MatchConditionDefinition { ConditionType = MatchConditionType.Always }
        };
        definition.Setup(level.Player1, level.Player2);
        level.Player1.OwnedNeutralBuildingsCnt = owned1;
        level.Player2.OwnedNeutralBuildingsCnt = owned2;

        Assert.Equal(met, definition.ImmediateWinConditionFullfilled);
    }
}
