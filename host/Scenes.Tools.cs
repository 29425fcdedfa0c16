// The developer tools, where the editor puts them. The developer menu (GameManagerDebugUIHandler) lies beside the
// main menu: it hides itself on Start and its SetShowStatus shows it again (its UIRoot is its own object); its scene
// list names the developer scenes, then the match scenes, for OnLoadSelectedScene to load. The developer scenes,
// after every scene the game loads: "DataUpdater", the data updater on the SDK's object with its own settings, the
// game's tables listed and its "UpdateAll" button; "EntityIntegrationTest", the entity tool without a Level, with the
// randomizer it seeds and its move target, and no entity until it spawns one. Each match scene holds the cluster
// tool, set to the local player's entities.
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static SceneLinker;

public static partial class HostScenes
{
    static readonly string[] ToolScenes = { "DataUpdater", "EntityIntegrationTest" };

    static void RegisterToolScenes()
    {
        Engine.RegisterScene(100, ToolScenes[0], () =>
        {
            // The button goes first: the updater colours it as it wakes.
            GameObject button = new GameObject("UpdateAll", typeof(RectTransform), typeof(Image), typeof(Button));
            Build(Of(typeof(GameSparksDataUpdater), typeof(GameSparksUnity)));
            Set(Object.FindObjectOfType<GameSparksDataUpdater>(), typeof(GameSparksDataUpdater), "tableList",
                Directory.GetFiles(Path.Combine(Application.dataPath, "DataTable"), "*.json").Select(Path.GetFileNameWithoutExtension).ToList());
        });
        Engine.RegisterScene(101, ToolScenes[1], () =>
        {
            Build(Of(typeof(EntityIntegrationTest)), Of(typeof(SeededRandomizer)));
            EntityIntegrationTest tool = Object.FindObjectOfType<EntityIntegrationTest>();
            Object.DestroyImmediate(tool.TestedEntity.gameObject);
            tool.TestedEntity = null;
        });
    }

    static void DebugMenu()
    {
        GameObject menu = Root(typeof(GameManagerDebugUIHandler));
        Build();
        GameManagerDebugUIHandler debug = menu.GetComponent<GameManagerDebugUIHandler>();
        Object.DestroyImmediate(debug.UIRoot);
        debug.UIRoot = menu;
        debug.SceneNamesDropDown.AddOptions(ToolScenes.Concat(MatchSceneNames()).Select(name => new Dropdown.OptionData(name, null)).ToList());
    }

    /// <summary>The cluster tool draws the clusters of more than two of the player's entities standing within 2 of each other.</summary>
    static void MatchTools()
    {
        ClusterSystemTest cluster = new GameObject("ClusterSystemTest").AddComponent<ClusterSystemTest>();
        cluster.SlotToTest = PlayerSlot.Player1;
        cluster.TestRadius = 2f;
        cluster.ClusterSize = 2f;
    }
}
