using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;
using static HostRun;

// The multiplayer jobs (ranked match, challenge, clan friendly battle as host and as guest), run by taps in the
// host over the loopback Photon stand-in (no second player ever joins), the client's challenge entry rule, and the
// connect status changes they rest on.
public class MultiplayerJobTests
{
    const string ToChallenge = "tap FightScreenHandler.OnButtonPressed challenges\nframes 5\ntap ChallengeButtonHandler.OnClick\nframes 2\n";

    static readonly System.Lazy<string> s_menu = new System.Lazy<string>(() => NewPlayer(SkipTutorial + NameAndClanHints));

    /// <summary>A copy of the device of a player who has come to the menu (named Bob1, the menu's hints seen).</summary>
    static string AtMenu()
    {
        return CopyOf(s_menu.Value);
    }

    [Fact]
    public void ARankedMatchSearchesTheWideningTrophyWindowThenHostsARoomAndFallsBackToTheNPC()
    {
        string device = AtMenu();
        // Four multiplayer matches on record: the match goes through Photon.
        EditRecord(device, json => json["playerDataCollection"] = new JsonObject { ["numMultiplayerMatchesPlayed"] = 4 });

        List<string> log = RunHost(device, "tap FightScreenHandler.OnJoinGame\nframes 600\n");

        int at = After(log, 0, "tap FightScreenHandler.OnJoinGame");
        at = After(log, at, "[Engine] Loading scene 11 'LoadToMatchScene' (Additive)");
        at = After(log, at, "[Photon] OnJoinedLobby");
        at = After(log, at, "NetLauncher: CurrentMatchmakingType: ByTrophyRanking");
        // The window around the player's 0 trophies widens by trophyRangeIncreasePerAttempt (50), maxMatchAttempts (3)
        // times; the SQL lobby filter asks for a room strictly inside it, of the default group.
        foreach (int range in new[] { 0, 50, 100, 150 })
        {
            at = After(log, at, "Trying to find match in range: " + -range + " - " + range);
            Assert.Equal("[Photon] JoinRandomRoom (" + -range + " < C0 AND C0 <" + range + ") AND (C1 = \"Default\")", log[at + 1]);
            at = After(log, at, "[Photon] OnPhotonRandomJoinFailed");
        }
        at = After(log, at, "New photon player name is Host");
        at = After(log, at, "[Photon] OnCreatedRoom");
        at = After(log, at, "[Photon] OnJoinedRoom");
        // Nobody joins: the loading screen's wait ends in the NPC fallback, which leaves Photon first.
        at = After(log, at, "[GameSparks] request {\"@class\":\".LogEventRequest\",\"eventKey\":\"CC_MatchWithNPC\",\"matchForChallenge\":\"0\"");
        at = After(log, at, "[Photon] OnDisconnectedFromPhoton");
        After(log, at, "[Engine] Scene Arena1_Match requested (Single)");
        Assert.DoesNotContain(log, line => line.StartsWith("Trying to find match in range: -200"));
    }

    [Fact]
    public void AFreeChallengeIsJoinedAndItsMatchAgainstTheNPCIsPostedUntilTheResultEndsTheChallenge()
    {
        string device = AtMenu();
        List<string> join = RunHost(device, ToChallenge + "show ChallengeDetailRootHandler\ntap ChallengesPopupHandler.OnButtonPress join\nframes 10\n");

        int at = After(join, 0, "tap FightScreenHandler.OnButtonPressed challenges");
        at = After(join, at, "[GameSparks] answer {\"scriptData\":{\"result\":{\"myChallenge\":null,\"freeChallenges\":[\"ch_1\"]");
        // The first entry is free: the join button says so, and joining spends nothing.
        at = After(join, at, "show ChallengeDetailRootHandler");
        Assert.Equal("  joinCostTF: \"Free\"", join[After(join, at, "  joinCostTF:")]);
        at = After(join, at, "[GameSparks] request {\"@class\":\".LogEventRequest\",\"eventKey\":\"CC_JoinChallenge\",\"challengeUniqueID\":\"ch_1\"}");
        at = After(join, at, "[GameSparks] answer {\"scriptData\":{\"result\":{\"myChallenge\":{\"challengeEventID\":\"ch_1\"");

        // Two lives lost before: this match, not won, takes the last one.
        EditRecord(device, json => json["myChallenge"]["remainingLives"] = 1);
        List<string> log = RunHost(device, ToChallenge + "show challengeButton/ChallengeButtonHandler\ntap ChallengesPopupHandler.OnButtonPress fight\nframes 9000\n" +
            "tap MatchOverUIHandler.ReturnToMenu\nframes 300\nshow ChallengeEndedPopupHandler\ntap FightScreenHandler.OnButtonPressed news\nframes 10\n");

        // The challenge's tile shows the crate its wins have reached (lb_1: 40 soft currency, 4 cards) and what the next win adds (gold).
        at = After(log, 0, "show challengeButton/ChallengeButtonHandler");
        Assert.Equal(new[] { "  currentSCRewardAmountTF: \"40\"", "  currentCardRewardAmountTF: \"4\"", "  nextSCRewardAmountTF: \"+ 200\"",
            "  nextCardRewardAmountTF: \"+ 2\"" }, log.Skip(at).Take(16).Where(line => line.Contains("RewardAmountTF")));
        at = After(log, at, "tap ChallengesPopupHandler.OnButtonPress fight");
        at = After(log, at, "[Photon] OnJoinedLobby");
        at = After(log, at, "NetLauncher: CurrentMatchmakingType: MatchForChallenge");
        // The challenge's lobby filter also asks for rooms of its match-making pool.
        at = After(log, at, "Trying to find match in range: 0 - 0");
        Assert.Equal("[Photon] JoinRandomRoom (0 < C0 AND C0 <0) AND (C1 = \"Challenge\") AND ( C2 = \"ch_1\")", log[at + 1]);
        at = After(log, at, "[GameSparks] request {\"@class\":\".LogEventRequest\",\"eventKey\":\"CC_MatchWithNPC\",\"matchForChallenge\":\"1\",\"challengeId\":\"ch_1\"}");
        at = After(log, at, "[Engine] Scene Arena1_Match requested (Single)");
        at = After(log, at, "Won? False");
        at = After(log, at, "[GameSparks] request {\"@class\":\".LogEventRequest\",\"eventKey\":\"CC_UpdateChallengeMatchResult\",\"win\":0,\"challengeInstanceID\":\"ci_");
        at = After(log, at, "[GameSparks] answer {\"scriptData\":{\"result\":{\"ended\":true}}");
        at = After(log, at, "tap MatchOverUIHandler.ReturnToMenu");
        at = After(log, at, "[Engine] Loading scene 2 'IntroScene'");
        // Back in the menu, the notice that the challenge has ended; the crate the tile showed waits in the inbox.
        at = After(log, at, "show ChallengeEndedPopupHandler");
        Assert.Equal("  popup: shown", log[at + 1]);
        at = After(log, at, "[GameSparks] answer {\"scriptData\":{\"result\":{\"mails\":[{");
        Assert.Contains("\"title\":\"Weekly Challenge\",\"message\":\"\"", log[at]);
        Assert.Contains("\"mailType\":\"item\",\"rewardID\":\"rw_lb_1\"", log[at]);
        // The match's replay names the challenge, with its wins and its three lives lost.
        JsonNode replay = JsonNode.Parse(System.IO.File.ReadAllText(System.IO.Path.Combine(device, "GameSparksStandIn.json")))["replays"][0];
        Assert.Equal(("ch_1", 0.0, 3.0), ((string)replay["playerParticipatedChallengeId"], (double)replay["playerChallengeWins"], (double)replay["playerChallengeLosses"]));
    }

    [Fact]
    public void AClanFriendlyBattleIsRequestedInItsRoomAndCancelledWhenNoGuestComesInTime()
    {
        List<string> log = RunHost(AtMenu(), JoinAlpha + "tap FriendlyBattlePopupHandler.Initialise\ntap FriendlyBattlePopupHandler/Dropdown.set_value 3\n" +
            "show FriendlyBattlePopupHandler\ntap FriendlyBattlePopupHandler.OnFightButtonPressed\nframes 30\nshow ClanScreenHandler\ntree ClanNewsDisplay\nframes 1800\n" +
            "show ClanScreenHandler\nshow scrollerContent/FriendlyBattleRequestNewsEntry\n");

        // The clan header's friendly-battle button opens the popup: the fourth mode is Siege.
        int at = After(log, 0, "show FriendlyBattlePopupHandler");
        Assert.Equal("  mapSelection: \"Siege\"", log[After(log, at, "  mapSelection:")]);
        at = After(log, at, "[GameSparks] request {\"@class\":\".LogEventRequest\",\"eventKey\":\"CC_RequestClanFriendlyBattle\",\"selectedMap\":\"Siege\"}");
        at = After(log, at, "[GameSparks] answer {\"scriptData\":{\"battleId\":\"fb_");
        string battleId = (string)JsonNode.Parse(log[at].Substring("[GameSparks] answer ".Length))["scriptData"]["battleId"];
        at = After(log, at, "NetLauncher: CurrentMatchmakingType: MatchWithFriend");
        // The host names the room after the battle, for the guest to join by name.
        at = After(log, at, "Error: NetLauncher: Creating room for friendly battle with id: " + battleId);
        at = After(log, at, "[Photon] OnCreatedRoom");
        at = After(log, at, "show ClanScreenHandler");
        Assert.Equal("  BtnFriendlyBattleReuqest: takes no taps", log[After(log, at, "  BtnFriendlyBattleReuqest:")]);
        // The request stands last in the clan's news: the player's own, which only the player can cancel.
        List<string> news = log.Skip(After(log, at, "tree ClanNewsDisplay")).TakeWhile(line => line != "show ClanScreenHandler").ToList();
        Assert.Equal("        TxtsChallengerNames0: Bob1", news.Last(line => line.Contains("TxtsChallengerNames0: ")));
        Assert.Equal("        BtnCancelChallenge", news.Last(line => line.Contains("Btn")));
        // No guest in WaitForFriendlyBattleMaxTime (60 s): the clan screen leaves the room and cancels the battle.
        at = After(log, at, "[GameSparks] request {\"@class\":\".LogEventRequest\",\"eventKey\":\"CC_CancelFriendlyBattle\",\"battleId\":\"" + battleId + "\"}");
        at = After(log, at, "[Photon] OnDisconnectedFromPhoton");
        at = After(log, at, "show ClanScreenHandler");
        Assert.Equal("  BtnFriendlyBattleReuqest: takes taps", log[After(log, at, "  BtnFriendlyBattleReuqest:")]);
        Assert.Equal("  bodyTF: \"Cancelled\"", log[After(log, at, "  bodyTF:")]);
    }

    [Fact]
    public void AClanMatesFriendlyBattleIsAcceptedFromTheNewsAndItsRoomRetriedUntilTheWaitRunsOut()
    {
        List<string> log = RunHost(AtMenu(), JoinAlpha + "tap FriendlyBattleRequestNewsEntry.OnAcceptChallengeBtnClicked\nframes 30\n" +
            "show ClanScreenHandler\nframes 600\nshow ClanScreenHandler\nshow scrollerContent/FriendlyBattleRequestNewsEntry\n" +
            "tap FriendlyBattlePopupHandler.Initialise\ntap FriendlyBattlePopupHandler.OnFightButtonPressed\nframes 30\n" +
            "tap FriendlyBattleRequestNewsEntry.OnCancelChallengeBtnClicked\nframes 5\n");

        int at = After(log, 0, "tap FriendlyBattleRequestNewsEntry.OnAcceptChallengeBtnClicked");
        // Dan's request in the clan's news: battle fb_dan01, Siege.
        at = After(log, at, "[GameSparks] request {\"@class\":\".LogEventRequest\",\"eventKey\":\"CC_AcceptFriendlyBattleRequest\",\"battleId\":\"fb_dan01\"}");
        at = After(log, at, "[GameSparks] answer {\"scriptData\":{\"battleId\":\"fb_dan01\",\"selectedMap\":\"Siege\"}");
        at = After(log, at, "NetLauncher: Starting trying to find room for FriendlyBattle");
        int first = After(log, at, "NetLauncher: Trying to find room for friendly battle with id: fb_dan01");
        at = After(log, first, "[Photon] OnPhotonJoinRoomFailed");
        at = After(log, at, "show ClanScreenHandler");
        Assert.Equal("  BtnFriendlyBattleReuqest: takes no taps", log[After(log, at, "  BtnFriendlyBattleReuqest:")]);
        // The host's room never comes: the guest's wait (15 s) runs out and the battle is cancelled.
        int cancel = After(log, at, "[GameSparks] request {\"@class\":\".LogEventRequest\",\"eventKey\":\"CC_CancelFriendlyBattle\",\"battleId\":\"fb_dan01\"}");
        // Each failed join is retried on the next frame while the timer runs (15 s of 30 frames), and none after it ran out.
        Assert.Equal(15 * 30, log.Skip(first).Take(cancel - first).Count(line => line.StartsWith("NetLauncher: Trying to find room for friendly battle")));
        Assert.DoesNotContain(log.Skip(cancel), line => line.StartsWith("NetLauncher: Trying to find room"));
        // The guest leaves Photon, and Dan's request shows cancelled in the news.
        at = After(log, cancel, "[Photon] OnDisconnectedFromPhoton");
        at = After(log, at, "show ClanScreenHandler");
        Assert.Equal("  BtnFriendlyBattleReuqest: takes taps", log[After(log, at, "  BtnFriendlyBattleReuqest:")]);
        Assert.Equal("  bodyTF: \"Cancelled\"", log[After(log, at, "  bodyTF:")]);
        // The player's own request then connects afresh and hosts its room; its Cancel in the news ends it.
        at = After(log, at, "[GameSparks] answer {\"scriptData\":{\"battleId\":\"fb_");
        string battleId = (string)JsonNode.Parse(log[at].Substring("[GameSparks] answer ".Length))["scriptData"]["battleId"];
        at = After(log, at, "[Photon] OnJoinedLobby");
        at = After(log, at, "[Photon] OnCreatedRoom");
        at = After(log, at, "tap FriendlyBattleRequestNewsEntry.OnCancelChallengeBtnClicked");
        Assert.Equal("[GameSparks] request {\"@class\":\".LogEventRequest\",\"eventKey\":\"CC_CancelFriendlyBattle\",\"battleId\":\"" + battleId + "\"}", log[at + 1]);
    }

    [Fact]
    public void AChallengeEntryThatIsNotFreeShowsItsPriceIsRefusedWithoutTheHardCurrencyAndPaidWithIt()
    {
        string device = AtMenu();
        // The free entry used up; 5 hard currency, ch_1's entry costs 10.
        EditRecord(device, json =>
        {
            json["freeChallenges"] = new JsonArray();
            json["currency2"] = 5;
            json["custom"]["hardCurrency"] = 5;
        });

        List<string> log = RunHost(device, ToChallenge + "show ChallengeDetailRootHandler\ntap ChallengesPopupHandler.OnButtonPress join\nframes 5\n" +
            "tree PopupMessageHandler\n");

        int at = After(log, 0, "show ChallengeDetailRootHandler");
        Assert.Equal("  joinCostTF: \"10\"", log[After(log, at, "  joinCostTF:")]);
        at = After(log, at, "tree PopupMessageHandler");
        Assert.Contains("    bodyTF: Popup Text Out Of Credits", log.Skip(at));
        Assert.DoesNotContain(log, line => line.Contains("CC_JoinChallenge"));

        // With 25 the entry is paid: the client reloads its balance, and the profile it saves after the match keeps the 15 left.
        EditRecord(device, json =>
        {
            json["currency2"] = 25;
            json["custom"]["hardCurrency"] = 25;
        });
        log = RunHost(device, ToChallenge + "tap ChallengesPopupHandler.OnButtonPress join\nframes 10\ntap ChallengesPopupHandler.OnButtonPress fight\n" +
            "frames 9000\ntap MatchOverUIHandler.ReturnToMenu\nframes 60\n");
        at = After(log, 0, "[GameSparks] request {\"@class\":\".LogEventRequest\",\"eventKey\":\"CC_GetCurrencies\"}");
        Assert.Contains("\"hc\":15", log[After(log, at, "[GameSparks] answer {\"scriptData\":{\"result\":{\"currencies\":")]);
        at = After(log, at, "[GameSparks] request {\"@class\":\".LogEventRequest\",\"eventKey\":\"CC_UpdateUserDataV3\"");
        Assert.Contains("\"hardCurrency\":15,", log[at]);
    }
}

// The connect status GameManager tells its listeners, from NetLauncher's Photon callbacks.
public class PhotonConnectStatusRuleTests : RuleTestBase
{
    [Fact]
    public void AFailedConnectStaysFailedThroughTheDisconnectWhileANormalDisconnectFollowsAConnect()
    {
        GameObject launcherObject = new GameObject("NetLauncher");
        launcherObject.SetActive(false);
        NetLauncher launcher = launcherObject.AddComponent<NetLauncher>();
        NetLauncher.Instance = launcher;
        GameObject managerObject = new GameObject("GameManager");
        managerObject.SetActive(false);
        GameManager manager = managerObject.AddComponent<GameManager>();
        typeof(GameManager).GetMethod("Start", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(manager, null);
        List<PhotonConnectionStatus> told = new List<PhotonConnectionStatus>();
        manager.OnPhotonConnectStatusChanged += told.Add;
        try
        {
            launcher.OnFailedToConnectToPhoton(DisconnectCause.ExceptionOnConnect);
            launcher.OnDisconnectedFromPhoton();
            launcher.OnConnectedToMaster();
            launcher.OnDisconnectedFromPhoton();
        }
        finally
        {
            NetLauncher.Instance = null;
        }

        Assert.Equal(new[] { PhotonConnectionStatus.ConnectionFailed, PhotonConnectionStatus.ConnectionFailed,
            PhotonConnectionStatus.Connected, PhotonConnectionStatus.Disconnected }, told);
        Assert.Equal(TrueSync.DisconnectType.Self, launcher.LastDisconnectType);
    }
}
