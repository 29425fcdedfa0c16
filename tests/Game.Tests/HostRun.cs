using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

/// <summary>What the job tests share: running the host as its own process with input lines, the lines that bring a
/// new player to the menu, the player's record at the stand-in service, and readers of the host's output.</summary>
internal static class HostRun
{
    /// <summary>A new player skips the tutorial and taps through the two lucky boxes it gives (a tap for each card, at most 20 in all).</summary>
    public static readonly string SkipTutorial = "tap SkipTutorialPopupHandler.OnCancelBtnClicked\ntap SkipTutorialPopupHandler.OnCancelBtnClicked\nframes 40\n" +
        string.Concat(Enumerable.Repeat("tap LuckyBoxLootDisplayHandler.OnClick\nframes 40\n", 20));

    /// <summary>A new player names themself, then follows the clan hints (the clan button, twice) and comes back to the fight screen.</summary>
    public const string NameAndClanHints = "tap InputField.set_text Bob1\ntap EnterNamePopup.OnEditComplete\ntap EnterNamePopup.SetPlayerName\nframes 30\n" +
        "tap UIManager.OnButtonPressed 1\nframes 40\ntap UIManager.OnButtonPressed 1\nframes 10\ntap UIManager.OnButtonPressed 0\nframes 40\n";

    /// <summary>From the menu to the clan screen, where the player finds the seed's "Alpha Wolves" and joins.</summary>
    public const string JoinAlpha = "tap UIManager.OnButtonPressed 1\nframes 60\ntap ClanScreenHandler.OnButtonPress join\nframes 5\n" +
        "type clanSearchField alpha\ntap ClanSelectPopup.OnButtonPress search\nframes 5\ntap ClanScrollerEntry.OnClick\nframes 5\n" +
        "tap ClanInfoPopup.OnButtonPress join\nframes 20\n";

    public static string NewDevice()
    {
        return Path.Combine(Path.GetTempPath(), "game-tests-" + Path.GetRandomFileName());
    }

    /// <summary>A new device holding a copy of the given device's data.</summary>
    public static string CopyOf(string device)
    {
        string copy = NewDevice();
        Directory.CreateDirectory(copy);
        foreach (string file in Directory.GetFiles(device))
        {
            File.Copy(file, Path.Combine(copy, Path.GetFileName(file)));
        }
        return copy;
    }

    /// <summary>Runs the host as its own process (the app on a device whose data lies in dataFolder) with the given
    /// input; answers its output lines.</summary>
    public static List<string> RunHost(string dataFolder, string input, bool refuseLogin = false)
    {
        ProcessStartInfo start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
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

    /// <summary>The player's record at the stand-in service.</summary>
    public static JsonNode Record(string device)
    {
        return JsonNode.Parse(File.ReadAllText(Path.Combine(device, "GameSparksStandIn.json")));
    }

    /// <summary>Changes the stand-in service's record of the player on the device.</summary>
    public static void EditRecord(string device, Action<JsonObject> edit)
    {
        string path = Path.Combine(device, "GameSparksStandIn.json");
        JsonObject record = JsonNode.Parse(File.ReadAllText(path)).AsObject();
        edit(record);
        File.WriteAllText(path, record.ToJsonString());
    }

    /// <summary>A new device the host has run the input on. Before the next run the record is back at the seed's balance
    /// (500 soft, 50 hard currency, no cards owned: what the skipped tutorial's boxes gave is taken back), then the
    /// change, if any, is made to it.</summary>
    public static string NewPlayer(string input, Action<JsonObject> change = null)
    {
        string device = NewDevice();
        RunHost(device, input);
        EditRecord(device, record =>
        {
            record["currency1"] = 500;
            record["custom"]["softCurrency"] = 500;
            record["currency2"] = 50;
            record["custom"]["hardCurrency"] = 50;
            foreach (KeyValuePair<string, JsonNode> card in record["custom"]["cardCollection"].AsObject())
            {
                card.Value["owned"] = 0;
            }
            change?.Invoke(record);
        });
        return device;
    }

    /// <summary>The lines after the first line that starts with the marker.</summary>
    public static List<string> After(List<string> log, string marker)
    {
        int at = log.FindIndex(line => line.StartsWith(marker));
        Assert.True(at >= 0, "no line starts with " + marker);
        return log.Skip(at + 1).ToList();
    }

    /// <summary>The index of the first line from the given one on that starts with the text; it comes after that line.</summary>
    public static int After(List<string> log, int from, string line)
    {
        int at = log.FindIndex(from, l => l.StartsWith(line));
        Assert.True(at > from, "expected after line " + from + ": " + line);
        return at;
    }

    /// <summary>The state a "show" line gives for the field, in the first show after the given line.</summary>
    public static string Shown(List<string> log, string after, string field)
    {
        int from = log.IndexOf(after);
        Assert.True(from >= 0, "the host ran: " + after);
        return log.Skip(from + 1).First(line => line.StartsWith("  " + field + ": ")).Substring(field.Length + 4);
    }

    /// <summary>No line is an exception or a tap the host couldn't make (but for the taps on box screens already closed).</summary>
    public static void NoException(List<string> log)
    {
        Assert.DoesNotContain(log, line => line.Contains("Exception") || (line.StartsWith("tap: ") && line != "tap: no live LuckyBoxLootDisplayHandler"));
    }
}
