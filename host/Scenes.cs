// The host's scenes: each builds the root objects that the game's scripts need, from the game's own classes,
// with their serialized references set as the editor would.
using UnityEngine;
using UnityEngine.SceneManagement;

public static class HostScenes
{
    public static void Register()
    {
        Engine.RegisterScene(0, "Boot", () => new GameObject("BootLoader").AddComponent<BootLoader>());
    }

    /// <summary>The start is done once the boot has handed over to scene 1.</summary>
    public static bool StartDone()
    {
        return SceneManager.GetActiveScene().buildIndex == 1;
    }
}
