// The host's scenes: each builds the root objects that the game's scripts need, from the game's own classes,
// with their serialized references set as the editor would (SceneLinker).
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using static SceneLinker;

public static partial class HostScenes
{
    public static void Register()
    {
        // The stand-in server keeps its player record beside the player's own data.
        GameSparks.GameSparksStandInService.DataFolder = Engine.DataFolder;
        Resources.Register("FloatingElement", Prefab("FloatingElement", typeof(FloatingElementHandler)));
        Engine.RegisterScene(0, "Boot", () => new GameObject("BootLoader").AddComponent<BootLoader>());
        Engine.RegisterScene(1, "Splash", () =>
        {
            // The backend object starts inactive: GlobalAppData activates it once the data tables are Ready.
            GameObject app = Root(typeof(GlobalAppData));
            GameObject backend = Root(typeof(BackendManager), typeof(GameSparksUnity));
            backend.transform.SetParent(app.transform, false);
            backend.SetActive(false);
            Root(typeof(GameManager)).transform.SetParent(app.transform, false);
            Build(Of(typeof(NetLauncher)), Of(typeof(SoundManager)), Of(typeof(AssetProvider)),
                Of(typeof(LuckyBoxProvider)), Of(typeof(AchievementDataCollectorHandler)), Of(typeof(PlayerDataCollectorHandler)),
                Of(typeof(GlobalAnalyticsManager)), Of(typeof(GlobalColors)), Of(typeof(Warzone.Systems.MessengerHub)),
                Of(typeof(SplashScreenHandler)));
            // The guest of a friendly battle retries the host's room for the editor's wait before cancelling.
            Object.FindObjectOfType<NetLauncher>().WaitTimeBeforeCancellingAcceptedFriendlyBattle = 15;
            // The box display is the box scene's, which the provider takes when it loads it: it holds none of its own.
            foreach (LuckyBoxProvider provider in Object.FindObjectsOfType<LuckyBoxProvider>())
            {
                foreach (LuckyBoxLootDisplayHandler display in provider.GetComponentsInChildren<LuckyBoxLootDisplayHandler>(true))
                {
                    Object.DestroyImmediate(display.gameObject);
                }
            }
            // The popup manager holds the message popups and stays up; each popup shows only while it is open.
            app.GetComponent<GlobalAppData>().popupManagerInstance.gameObject.SetActive(true);
        });
        Engine.RegisterScene(2, GameManager.c_sceneMainMenu, () =>
        {
            Build(Of(typeof(UIManager)),
                Of(typeof(FightScreenHandler)), Of(typeof(ClanScreenHandler)), Of(typeof(DeckScreenHandler)), Of(typeof(StoreScreenHandler)),
                Of(typeof(ReplayScreenHandler)), Of(typeof(OptionsMenuHandler)), Of(typeof(GoogleConnectHandler)), Of(typeof(PlayerLevelUpPopupHandler)));
            // The challenge details' special-rule panel: its header, text and icon.
            foreach (GameObject root in SceneManager.GetSceneByName(GameManager.c_sceneMainMenu).GetRootGameObjects())
            {
                foreach (ChallengeDetailRootHandler detail in root.GetComponentsInChildren<ChallengeDetailRootHandler>(true))
                {
                    Transform panel = detail.SpecialRuleGroupRoot.transform;
                    detail.SpecialRulesElements = new SpecialRuleUIElemets
                    {
                        TxtHeader = UIPart<UnityEngine.UI.Text>("TxtHeader", panel),
                        TxtBody = UIPart<UnityEngine.UI.Text>("TxtBody", panel),
                        ImgIcon = UIPart<UnityEngine.UI.Image>("ImgIcon", panel)
                    };
                }
            }
            MenuLayout();
            MenuParts();
            SocialParts();
            MultiplayerParts();
            DebugMenu();
        });
        Engine.RegisterScene(3, "LuckyBoxScene", () =>
        {
            Build(Of(typeof(LuckyBoxLootDisplayHandler)));
            NameBoxes();
            BoxCards();
        });
        RegisterMatchScenes();
        RegisterClanScenes();
        RegisterToolScenes();
    }

    // The scenes of the match jobs and of the clan city, each in a file of its own (Scenes.<Area>.cs).
    static partial void RegisterMatchScenes();
    static partial void RegisterClanScenes();

    static T UIPart<T>(string name, Transform parent) where T : Component
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        return go.AddComponent<T>();
    }

    /// <summary>Names the placeholder boxes of the lucky-box scene after the box they show, as the scene's art is named.</summary>
    static void NameBoxes()
    {
        LuckyBoxLootDisplayHandler display = SceneManager.GetSceneByName("LuckyBoxScene").GetRootGameObjects()[0].GetComponent<LuckyBoxLootDisplayHandler>();
        GameObject box = ((GameObject[])typeof(LuckyBoxLootDisplayHandler).GetField("luckyBoxPrefabs", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(display))[0];
        box.name = "reward_box";
        box.AddComponent<Animator>();
    }

    /// <summary>
    /// The start is done once the main menu is up (UIManager has started its screens), or, for a new player, once
    /// the splash waits on the player's skip-tutorial choice.
    /// </summary>
    public static bool StartDone()
    {
        SkipTutorialPopupHandler skip = Object.FindObjectOfType<SkipTutorialPopupHandler>();
        // UIManager raises its loading overlay (the placeholder SceneLinker names after the field) on Awake and
        // lowers it when StartUI has initialised the header and the screens.
        bool menuUp = UIManager.instance != null && !UIManager.instance.transform.Find("loadingOverlay").gameObject.activeSelf;
        return menuUp || (skip != null && skip.gameObject.activeInHierarchy);
    }
}
