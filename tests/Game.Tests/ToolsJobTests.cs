using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using GameSparks;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ToolsJobTests
{
    const string SkipTutorial = "tap SkipTutorialPopupHandler.OnCancelBtnClicked\ntap SkipTutorialPopupHandler.OnCancelBtnClicked\n" +
        "frames 40\ntap LuckyBoxLootDisplayHandler.OnClick\nframes 40\ntap LuckyBoxLootDisplayHandler.OnClick\nframes 40\n";
    const string EnterName = "tap InputField.set_text Tester\ntap EnterNamePopup.OnEditComplete\ntap EnterNamePopup.SetPlayerName\nframes 20\n";

    static string NewDevice()
    {
        return Path.Combine(Path.GetTempPath(), "game-tests-" + Path.GetRandomFileName());
    }

    /// <summary>Runs the host as its own process on a device whose data lies in dataFolder; answers its output lines.</summary>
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
}
