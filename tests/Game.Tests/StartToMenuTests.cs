using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;
using static HostRun;

public class StartToMenuTests
{
    [Fact]
    public void TheStartLoadsTheTablesLogsInOnTheDeviceAndOffersANewPlayerTheTutorialChoice()
    {
        List<string> log = RunHost(NewDevice(), "tap SkipTutorialPopupHandler.OnOkBtnClicked\nframes 5\n");

        Assert.DoesNotContain(log, line => line.Contains("GameDataLoader:"));
        int refused = log.IndexOf("[SSLog] Authenticate result:False");
        int device = log.IndexOf("[SSLog] Device Login instead of Google Login.");
        Assert.True(refused >= 0 && device > refused, "the Google sign-in is refused, then the device login runs");
        Assert.Contains("[SSLog] Player Authenticated.", log);
        // The start asks DeltaDNA for the tutorial character's A/B test by its engagement's name.
        Assert.Contains(log, line => line.StartsWith("[DeltaDNA] Engagement TutorialCharacter "));
        // Choosing to play the tutorial asks for its match scene: the splash was waiting on that choice.
        int tap = log.IndexOf("tap SkipTutorialPopupHandler.OnOkBtnClicked");
        Assert.Contains(log.Skip(tap + 1), line => line == "[Engine] Scene Arena1_Match requested (Single)");
    }

    [Fact]
    public void APlayerWhoSkippedTheTutorialComesBackStraightToTheMainMenuWithTheSavedProfile()
    {
        string device = NewDevice();
        List<string> first = RunHost(device, SkipTutorial);
        Assert.Contains("[Engine] Loading scene 2 'IntroScene' (Single)", first);
        // The skip gives the two tutorial missions' boxes (lb_1: 20 to 40 soft currency, four cards each) merged into
        // one, then the platoon box (100 to 150, five cards, one rare), each on its own box screen.
        Assert.Equal(2, first.Count(line => line == "[Engine] Loading scene 3 'LuckyBoxScene' (Additive)"));
        JsonNode record = Record(device);
        Assert.InRange((int)record["currency1"], 640, 730);
        Assert.InRange((int)record["currency2"], 50, 56);
        JsonNode[] cards = record["custom"]["cardCollection"].AsObject().Select(card => card.Value).ToArray();
        Assert.Equal(13, cards.Sum(card => (int)card["owned"]));
        Assert.True(cards.Where(card => (string)card["uniqueID"] is "ud_1_03" or "ud_1_05").Sum(card => (int)card["owned"]) >= 1, "a rare card");

        List<string> second = RunHost(device, "scenes\n");
        Assert.DoesNotContain(second, line => line.Contains("Exception") || line.StartsWith("tap "));
        Assert.Contains("[Engine] Loading scene 2 'IntroScene' (Single)", second);
        // The profile the menu reads: the currencies the skip left, and the arena the first run reached.
        Assert.Contains(second, line => line.StartsWith("[DeltaDNA] Record loginSuccess") && line.Contains("userSC=" + record["currency1"] + ", userHC=" + record["currency2"]) && line.Contains("maxArenaReached=1"));
        int menu = second.IndexOf("scene 2 'IntroScene' (active)");
        Assert.Equal(new[] { "  UIManager", "  FightScreenHandler", "  ClanScreenHandler", "  DeckScreenHandler", "  StoreScreenHandler", "  ReplayScreenHandler" },
            second.Skip(menu + 1).Take(6).Select(line => line.Replace(" (inactive)", "")));
    }

    [Fact]
    public void ARefusedLoginEndsInTheSplashErrorPopupNotInAnException()
    {
        List<string> log = RunHost(NewDevice(), "", refuseLogin: true);

        Assert.Contains("Error: [SSLog] Device Login failed.E_Unknown", log);
        Assert.Contains(log, line => line.StartsWith("Error: [SSLog] LoginFailed."));
        Assert.DoesNotContain(log, line => line.Contains("Exception") || line.Contains("Loading scene 2"));
    }
}
