using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

public class StartToMenuTests
{
    /// <summary>Runs the host as its own process (a fresh app on a fresh device) with the given input; answers its output lines.</summary>
    static List<string> RunHost(string input)
    {
        ProcessStartInfo start = new ProcessStartInfo("dotnet")
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            UseShellExecute = false
        };
        start.ArgumentList.Add(typeof(Host).Assembly.Location);
        start.ArgumentList.Add(Path.Combine(Path.GetTempPath(), "game-tests-" + Path.GetRandomFileName()));
        using (Process host = Process.Start(start))
        {
            host.StandardInput.Write(input);
            host.StandardInput.Close();
            string output = host.StandardOutput.ReadToEnd();
            host.WaitForExit();
            return output.Split('\n').Select(line => line.TrimEnd('\r')).ToList();
        }
    }

    [Fact]
    public void TheStartLoadsTheTablesLogsInOnTheDeviceAndOffersANewPlayerTheTutorialChoice()
    {
        List<string> log = RunHost("tap SkipTutorialPopupHandler.OnOkBtnClicked\nframes 5\nquit\n");

        Assert.DoesNotContain(log, line => line.Contains("GameDataLoader:"));
        int refused = log.IndexOf("[SSLog] Authenticate result:False");
        int device = log.IndexOf("[SSLog] Device Login instead of Google Login.");
        Assert.True(refused >= 0 && device > refused, "the Google sign-in is refused, then the device login runs");
        Assert.Contains("[SSLog] Player Authenticated.", log);
        // Choosing to play the tutorial asks for its match scene: the splash was waiting on that choice.
        int tap = log.IndexOf("tap SkipTutorialPopupHandler.OnOkBtnClicked");
        Assert.Contains(log.Skip(tap + 1), line => line.StartsWith("[Engine] Scene ") && line.Contains(" requested"));
    }
}
