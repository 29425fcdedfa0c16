using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

public class StartToMenuTests
{
    const string SkipTutorial = "tap SkipTutorialPopupHandler.OnCancelBtnClicked\ntap SkipTutorialPopupHandler.OnCancelBtnClicked\n" +
        "frames 40\ntap LuckyBoxLootDisplayHandler.OnClick\nframes 40\ntap LuckyBoxLootDisplayHandler.OnClick\nframes 40\n";

    static string NewDevice()
    {
        return Path.Combine(Path.GetTempPath(), "game-tests-" + Path.GetRandomFileName());
    }

    /// <summary>Runs the host as its own process (the app on a device whose data lies in dataFolder) with the given
    /// input; answers its output lines.</summary>
    static List<string> RunHost(string dataFolder, string input, bool refuseLogin = false)
    {
        ProcessStartInfo start = new ProcessStartInfo("dotnet")
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            UseShellExecute = false
        };
        start.ArgumentList.Add(typeof(Host).Assembly.Location);
        start.ArgumentList.Add(dataFolder);
        if (refuseLogin)
        {
            start.Environment["GAMESPARKS_STANDIN_REFUSE_AUTH"] = "1";
        }
        using (Process host = Process.Start(start))
        {
            host.StandardInput.Write(input + "quit\n");
            host.StandardInput.Close();
            string output = host.StandardOutput.ReadToEnd();
            host.WaitForExit();
            return output.Split('\n').Select(line => line.TrimEnd('\r')).ToList();
        }
    }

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
