using System.Collections.Generic;
using System.Linq;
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

        List<string> second = RunHost(device, "scenes\n");
        Assert.DoesNotContain(second, line => line.Contains("Exception") || line.StartsWith("tap "));
        Assert.Contains("[Engine] Loading scene 2 'IntroScene' (Single)", second);
        // The profile the menu reads: the seed's currencies, and the arena the first run reached.
        Assert.Contains(second, line => line.StartsWith("[DeltaDNA] Record loginSuccess") && line.Contains("userSC=500, userHC=50") && line.Contains("maxArenaReached=1"));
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
