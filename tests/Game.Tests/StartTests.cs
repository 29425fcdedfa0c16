/*
 * Starts the game host in a fresh temp folder while capturing every line the engine logs, then
 * checks the boot order: the storage permission is granted before scene 1 is requested, and no
 * exceptions occur. Parallel test runs are disabled because the log listener hooks a shared static
 * event.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class StartTests
{
    static List<string> RunHostStart()
    {
        List<string> log = new List<string>();
        System.Action<string, LogType> listener = (text, type) => log.Add(text);
        Debug.LogWritten += listener;
        try
        {
            Host.Start(Path.Combine(Path.GetTempPath(), "game-tests-" + Path.GetRandomFileName()));
            Host.RunStart();
        }
        finally
        {
            // Unsubscribing in finally keeps a failed start from leaving the listener attached for
            // later tests.
            Debug.LogWritten -= listener;
        }
        return log;
    }

    [Fact]
    public void BootLoaderAsksForSceneOneOnceThePermissionIsGranted()
    {
        List<string> log = RunHostStart();

        int permission = log.IndexOf("[SSLog] Got READ_EXTERNAL_STORAGE permission");
        // If scene 1 is never requested, the index is -1, so the order assertion fails too.
        int sceneOne = log.FindIndex(line => line.StartsWith("[Engine] Scene 1 requested"));
        Assert.True(permission >= 0, "the boot asks for the permission and gets it");
        Assert.True(sceneOne > permission, "scene 1 is requested after the permission");
        Assert.Empty(Engine.Exceptions);
    }
}
