using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

// The multiplayer jobs, run from the start by taps in the host over the loopback Photon stand-in (no second
// player ever joins), and the connect status changes they rest on.
public class MultiplayerJobTests
{
    const string ToMenu = "tap SkipTutorialPopupHandler.OnCancelBtnClicked\ntap SkipTutorialPopupHandler.OnCancelBtnClicked\nframes 40\n" +
        "tap LuckyBoxLootDisplayHandler.OnClick\nframes 40\ntap LuckyBoxLootDisplayHandler.OnClick\nframes 40\n" +
        "tap InputField.set_text Bob1\ntap EnterNamePopup.OnEditComplete\ntap EnterNamePopup.SetPlayerName\nframes 30\n" +
        "tap UIManager.OnButtonPressed 1\nframes 40\ntap UIManager.OnButtonPressed 1\nframes 10\ntap UIManager.OnButtonPressed 0\nframes 40\n";

    static string NewDevice()
    {
        return Path.Combine(Path.GetTempPath(), "game-tests-" + Path.GetRandomFileName());
    }

    static List<string> RunHost(string dataFolder, string input)
    {
        ProcessStartInfo start = new ProcessStartInfo("dotnet")
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            UseShellExecute = false
        };
        start.ArgumentList.Add(typeof(Host).Assembly.Location);
        start.ArgumentList.Add(dataFolder);
        using (Process host = Process.Start(start))
        {
            host.StandardInput.Write(input + "quit\n");
            host.StandardInput.Close();
            string output = host.StandardOutput.ReadToEnd();
            host.WaitForExit();
            return output.Split('\n').Select(line => line.TrimEnd('\r')).ToList();
        }
    }

    static int After(List<string> log, int from, string line)
    {
        int at = log.FindIndex(from, l => l.StartsWith(line));
        Assert.True(at > from, "expected after line " + from + ": " + line);
        return at;
    }

    [Fact]
    public void ARankedMatchSearchesTheWideningTrophyWindowThenHostsARoomAndFallsBackToTheNPC()
    {
        string device = NewDevice();
        RunHost(device, ToMenu);
        // Four multiplayer matches on record: the match goes through Photon.
        string record = Path.Combine(device, "GameSparksStandIn.json");
        JsonObject json = JsonNode.Parse(File.ReadAllText(record)).AsObject();
        json["playerDataCollection"] = new JsonObject { ["numMultiplayerMatchesPlayed"] = 4 };
        File.WriteAllText(record, json.ToJsonString());

        List<string> log = RunHost(device, "tap FightScreenHandler.OnJoinGame\nframes 600\n");

        int at = After(log, 0, "tap FightScreenHandler.OnJoinGame");
        at = After(log, at, "[Engine] Loading scene 11 'LoadToMatchScene' (Additive)");
        at = After(log, at, "[Photon] OnJoinedLobby");
        at = After(log, at, "NetLauncher: CurrentMatchmakingType: ByTrophyRanking");
        // The window around the player's 0 trophies widens by trophyRangeIncreasePerAttempt (50), maxMatchAttempts (3) times.
        foreach (string range in new[] { "0 - 0", "-50 - 50", "-100 - 100", "-150 - 150" })
        {
            at = After(log, at, "Trying to find match in range: " + range);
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
    public void AFreeChallengeIsJoinedAndItsMatchSearchesTheChallengeGroupThenFallsBackToTheNPC()
    {
        List<string> log = RunHost(NewDevice(), ToMenu + "tap FightScreenHandler.OnButtonPressed challenges\nframes 5\n" +
            "tap ChallengeButtonHandler.OnClick\nframes 2\nshow ChallengeDetailRootHandler\ntap ChallengesPopupHandler.OnButtonPress join\nframes 10\n" +
            "tap ChallengesPopupHandler.OnButtonPress fight\nframes 300\n");

        int at = After(log, 0, "tap FightScreenHandler.OnButtonPressed challenges");
        at = After(log, at, "[GameSparks] answer {\"scriptData\":{\"result\":{\"myChallenge\":null,\"freeChallenges\":[\"ch_1\"]");
        // The first entry is free: the join button says so, and joining spends nothing.
        at = After(log, at, "show ChallengeDetailRootHandler");
        Assert.Equal("  joinCostTF: \"Free\"", log[After(log, at, "  joinCostTF:")]);
        at = After(log, at, "[GameSparks] request {\"@class\":\".LogEventRequest\",\"eventKey\":\"CC_JoinChallenge\",\"challengeUniqueID\":\"ch_1\"}");
        at = After(log, at, "[GameSparks] answer {\"scriptData\":{\"result\":{\"myChallenge\":{\"challengeEventID\":\"ch_1\"");
        at = After(log, at, "tap ChallengesPopupHandler.OnButtonPress fight");
        at = After(log, at, "[Photon] OnJoinedLobby");
        at = After(log, at, "NetLauncher: CurrentMatchmakingType: MatchForChallenge");
        at = After(log, at, "[GameSparks] request {\"@class\":\".LogEventRequest\",\"eventKey\":\"CC_MatchWithNPC\",\"matchForChallenge\":\"1\",\"challengeId\":\"ch_1\"}");
        After(log, at, "[Engine] Scene Arena1_Match requested (Single)");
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
