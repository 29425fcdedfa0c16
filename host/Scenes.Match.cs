// The host's match scenes: the campaign map, the loading overlay put on top of it, the match scenes named in the
// arena and mission tables, and the scene shown on the way back from a match. Each holds the root objects the
// game's scripts look up, with the values the editor gives them; the animators play the states their
// controllers (art) would lead to.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using TrueSync;
using UnityEngine;
using Warzone.Systems.Battle;
using static SceneLinker;

public static partial class HostScenes
{
    static partial void RegisterMatchScenes()
    {
        Engine.RegisterScene(10, GameManager.c_campaign, BuildMissionMap);
        Engine.RegisterScene(11, GameManager.c_sceneLoading, () =>
        {
            Build(Of(typeof(LoadToMatchUIHandler)));
            LoadToMatchUIHandler loading = Object.FindObjectOfType<LoadToMatchUIHandler>();
            // The backdrop fades in on its own, then plays out once a player is found.
            AnimatorGraph.On(loading.BG_Animator, "FadeIn", "FoundPlayer", "Finished");
            loading.BG_Animator.AddBehaviour(ScriptableObject.CreateInstance<AnimatorEnteredState>(), "FadeIn");
            loading.BG_Animator.AddBehaviour(ScriptableObject.CreateInstance<AnimatorFinished>(), "Finished");
        });
        Engine.RegisterScene(9, GameManager.c_tutorialMenu, BuildTutorialMenu);
        Engine.RegisterScene(12, GameManager.c_ReturnFromMatch, () => Build(Of(typeof(ReturnFromMatchHandler))));
        int index = 13;
        foreach (string scene in MatchSceneNames())
        {
            Engine.RegisterScene(index++, scene, BuildMatch);
        }
    }

    /// <summary>The match scenes the data tables name: each mission's scene and each arena's scenes.</summary>
    static IEnumerable<string> MatchSceneNames()
    {
        string tables = Path.Combine(Application.dataPath, "DataTable");
        string text = File.ReadAllText(Path.Combine(tables, "missionData.json")) + File.ReadAllText(Path.Combine(tables, "arenaData.json"));
        return Regex.Matches(text, "\"(?:scene|sceneC|Scenes)\"\\s*:\\s*\"([^\"]*)\"")
            .Cast<Match>().SelectMany(m => m.Groups[1].Value.Split(':')).Where(s => s.Length > 0).Distinct().ToList();
    }

    static void BuildMissionMap()
    {
        Build(Of(typeof(CampaingMapUIHandler)));
        // The info elements are UI: the prefab holds its element script, and their root lays them out.
        CampaingMapUIHandler map = Object.FindObjectOfType<CampaingMapUIHandler>();
        map.MissionTargetElementPrefab = Prefab("MissionTargetElementPrefab", typeof(RectTransform), typeof(MissionTargetInfoElement));
        map.MissionTargetInfoRoot.AddComponent<RectTransform>();
        // The camera glides to the selected mission along the editor's curve.
        map.CameraLerper.LerpCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        // The line to the next mission sends arrows along it, each with its head.
        new GameObject("ArrowHead").transform.SetParent(Object.FindObjectOfType<NextMissionLineHandler>().FxPrefab.transform, false);
    }

    /// <summary>
    /// The tutorial's menu: the campaign map with a deck screen beside it, and the tutorial's first phase, which
    /// guides the player to the deck and back to the map, one stage (with its instructor message) per button.
    /// </summary>
    static void BuildTutorialMenu()
    {
        Root(typeof(TutorialUIManager));
        TutorialDialogueBoxHandler box = Root(typeof(TutorialDialogueBoxHandler)).GetComponent<TutorialDialogueBoxHandler>();
        GameObject phase = Root(typeof(TutorialPhaseHandler));
        phase.SetActive(false);
        foreach (string button in new[] { "btnDeck", "btnMap" })
        {
            GameObject stage = new GameObject("Stage_" + button);
            stage.transform.SetParent(phase.transform, false);
            stage.SetActive(false);
            stage.AddComponent<TutorialStageHandler>().buttonID = button;
            Field(stage.GetComponent<TutorialStageHandler>(), "textID", "nuf_0_" + button);
        }
        BuildMissionMap();
        // The instructor's box lies on the tutorial's own canvas.
        box.gameObject.AddComponent<Canvas>();
        TalkingHeads(box);
    }

    /// <summary>
    /// A match arena: the level with both players' bases and drop zones, its managers and its in-match UI.
    /// Siege: a destroyed base wins at once, equal destroyed towers at time-up go to overtime, and in overtime
    /// a lead in towers wins; each tower taken is a battle point.
    /// </summary>
    static void BuildMatch()
    {
        MatchTools();
        Root(typeof(LevelRPCHandler), typeof(PhotonView));
        Build(Of(typeof(AlmeliaTrueSyncManager)), Of(typeof(SeededRandomizer)), Of(typeof(AnalyticsDataManager)),
            Of(typeof(MatchPhotonHandler), typeof(PhotonView)), Of(typeof(InputHandler)), Of(typeof(IngameUI)),
            Of(typeof(InGameCameraController)), Of(typeof(MatchIntroScreenHandler)), Of(typeof(OverlayScreenHandler)),
            Of(typeof(WaypointHandler)), Of(typeof(SpawnFormationsLevelDefinition)), Of(typeof(MapAreaHandler)), Of(typeof(DialogUIHandler)), Of(typeof(DebugGUI)), Of(typeof(PlayerCardsHandler)),
            Of(typeof(CardDragHandler)));

        // Where the units of a card stand around the drop point, for cards of one to five units.
        Object.FindObjectOfType<SpawnFormationsLevelDefinition>().SpawnFormations = Enumerable.Range(1, 5)
            .Select(n => new SpawnFormations { Positions = Enumerable.Range(0, n).Select(i => new Vector2(i - (n - 1) / 2f, 0f)).ToList() })
            .ToList();

        GameObject go = new GameObject("Level");
        Level level = go.AddComponent<Level>();
        level.GameTime = 180f;
        Field(level, "overTime", 60f);
        level.EnergyGainTime = 60f;
        level.ReconnectThreshold = 5f;
        level.BattlePointCalculatorType = BattlePointCalculatorType.DestroyedTowers;
        level.MatchDefinition = new MatchDefinition
        {
            ImmediateWinConditionSelection = new MatchConditionDefinition { ConditionType = MatchConditionType.PlayerBaseDestroyed },
            GoToOvertimeConditionSelection = new MatchConditionDefinition { ConditionType = MatchConditionType.PlayersEqualAmountOfBunkers },
            OvertimeWinConditionSelection = new MatchConditionDefinition { ConditionType = MatchConditionType.PlayerHasMoreBunkers }
        };
        level.CamPlayer1 = new GameObject("CamPlayer1").AddComponent<Camera>();
        level.CamPlayer2 = new GameObject("CamPlayer2").AddComponent<Camera>();
        level.MainCamera = level.CamPlayer1;
        level.Formations = Object.FindObjectOfType<SpawnFormationsLevelDefinition>();
        level.TotalLevelDimensions = Zone("TotalLevelDimensions", Vector2.zero, new Vector2(20f, 32f));
        level.PlayerConfigs = new List<PlayerConfig> { Side(PlayerSlot.Player1, -1f), Side(PlayerSlot.Player2, 1f) };
        level.NeutralDropZones = new List<DropZoneDefinition>
        {
            new DropZoneDefinition { Id = "dropblock", LinkedDropZones = new List<DropZone>() }
        };

        // The local player's input, synced each tick.
        new GameObject("PlayerGlobalInputHandler").AddComponent<PlayerGlobalInputHandler>().PlayerSlot = PlayerSlot.Player1;

        // The AI's spawn spots: ground and building spots in each lane of its half.
        GameObject spots = new GameObject("AISpawnSpots");
        spots.tag = "AISpawnSpots";
        foreach (Lane lane in new[] { Lane.left, Lane.middle, Lane.right })
        {
            foreach (UnitSpawnType type in System.Enum.GetValues(typeof(UnitSpawnType)))
            {
                GameObject spot = new GameObject("Spot_" + lane + "_" + type);
                spot.transform.SetParent(spots.transform, false);
                spot.transform.position = new Vector3(((int)lane - 1) * 6f, 6f, 0f);
                SpawnPositionInfo info = spot.AddComponent<SpawnPositionInfo>();
                info.lane = lane;
                info.type = type;
            }
        }

        // The in-match panels that animate in and out.
        IngameUI ui = Object.FindObjectOfType<IngameUI>();
        ui.PlayerCardsBackDrop.AddComponent<Animator>();
        ui.BattlePointersGO.AddComponent<Animator>();
        // The chat's message buttons open on a tap of its toggle; the text box of each side: the local player's
        // message shows in Player1's, the other's in Player2's.
        ui.ChatHandler.MessagesGroup.SetActive(false);
        ui.ChatHandler.TextBoxElementsPerPlayer = new[] { PlayerSlot.Player1, PlayerSlot.Player2 }
            .Select(slot => Art(new MatchChatHandler.TextBoxUIElements { PlayerSlot = slot }, Child("TextBox" + slot, ui.ChatHandler.transform).transform))
            .ToList();

        // The result panel: a row for each player and the box won.
        MatchOverUIHandler over = Object.FindObjectOfType<OverlayScreenHandler>().MatchOverHandler;
        over.PlayerUIElements = new List<MatchOverUIHandler.PlayerUIElementsContainer>
        {
            Art(new MatchOverUIHandler.PlayerUIElementsContainer { RepresentedPlayer = PlayerClientType.LocalPlayer }, over.transform),
            Art(new MatchOverUIHandler.PlayerUIElementsContainer { RepresentedPlayer = PlayerClientType.OtherPlayer }, over.transform)
        };
        over.LuckyBoxUIElements = Art(new MatchOverUIHandler.LuckyBoxUIElementsContainer(), over.transform);

        // The intro plays out and ends; the camera's zoom states report their end.
        MatchIntroScreenHandler intro = Object.FindObjectOfType<MatchIntroScreenHandler>();
        intro.Animator.AddBehaviour(ScriptableObject.CreateInstance<AnimatorFinished>(), "Show");
        InGameCameraController camera = Object.FindObjectOfType<InGameCameraController>();
        AnimatorEnteredState zoomIn = ScriptableObject.CreateInstance<AnimatorEnteredState>();
        zoomIn.StateId = "ZoomInFinished";
        camera.MainAnimator.AddBehaviour(zoomIn, "Play");
        AnimatorEnteredState zoomOut = ScriptableObject.CreateInstance<AnimatorEnteredState>();
        zoomOut.StateId = "ZoomOutFinished";
        camera.MainAnimator.AddBehaviour(zoomOut, "Gameover");

        if (GameManager.Instance.CurrentMatchConfig.IsTutorialMach)
        {
            TutorialMatch();
        }
    }

    /// <summary>
    /// The tutorial mission's match holds the tutorial's controller with the editor's script: at the start the
    /// match pauses, the instructor's box tells of energy and waits for a tap, the player gets energy, an indicator
    /// points at the energy bar and the match resumes; a lost or drawn match hides the indicators and is restarted.
    /// </summary>
    static void TutorialMatch()
    {
        // The dialog boxes lie on the match's canvas; each is made from the box prefab, with its heads.
        DialogUIHandler dialogs = Object.FindObjectOfType<DialogUIHandler>();
        dialogs.gameObject.AddComponent<Canvas>();
        dialogs.DialogBoxPrefab = Prefab("DialogBoxPrefab", typeof(DialogBoxUIElementHandler));
        TalkingHeads(dialogs.DialogBoxPrefab.GetComponent<DialogBoxUIElementHandler>());
        // The indicators are made from their prefab under their own root on the in-match UI.
        IngameUI ui = Object.FindObjectOfType<IngameUI>();
        ui.UIElementConfigs = new List<UIElementConfig>
        {
            new UIElementConfig
            {
                Type = DynamicUIElementType.Indicator,
                Prefab = Prefab("IndicatorPrefab", typeof(RectTransform), typeof(IndicatorUIElement)),
                RootPos = Child("IndicatorRoot", ui.transform).AddComponent<RectTransform>()
            }
        };

        GameObject go = new GameObject("TutorialMatchController");
        go.SetActive(false);
        TutorialMatchController tutorial = go.AddComponent<TutorialMatchController>();
        // The box's fields: its message, the head on the left, the box in the centre, closed once read.
        tutorial.SerializedNUFSteps = new List<SerialzedNUFStepData>
        {
            Step("NUFStep1", new[] { TutorialMatchActionType.PauseMatch, TutorialMatchActionType.ShowDialogForNUFStep,
                    TutorialMatchActionType.SetPlayerEnergy, TutorialMatchActionType.ShowIndicator, TutorialMatchActionType.ResumeMatch },
                new object[0], new object[] { "nuf_1_energy", 0f, 1f, 1f }, new object[] { 0f, 7f }, new object[] { "energyBar", "energyHint" }, new object[0]),
            Step("NUFStep2", new[] { TutorialMatchActionType.HideAllIndicators, TutorialMatchActionType.RestartMatch }, new object[0], new object[0])
        };
        tutorial.TimeLine = new List<TutorialTimeLineElement> { new TutorialTimeLineElement(0, "NUFStep1") };
        tutorial.EventListeners = new List<TutorialNUFStepEventListener>
        {
            new TutorialNUFStepEventListener { EventType = EventListenType.MatchLostOrDrawn, NUFStep = "NUFStep2", EventCallCount = 1 }
        };
        tutorial.UISpots = new List<UISpot> { new UISpot { Id = "energyBar", RectTransform = ui.CommandPointsBar.gameObject.AddComponent<RectTransform>() } };
        go.SetActive(true);
    }

    /// <summary>A step of the script: its actions, each with its fields (texts and numbers).</summary>
    static SerialzedNUFStepData Step(string name, TutorialMatchActionType[] types, params object[][] fields)
    {
        return new SerialzedNUFStepData
        {
            Name = name,
            Actions = types.Select(t => new TutorialMatchActionBase { Type = t }).ToList(),
            SerializedFields = fields.Select(f => new NUFStepSerializedFields { Elements = f.Select(v => v is string ? new SerializedField((string)v) : new SerializedField((float)v)).ToList() }).ToList()
        };
    }

    /// <summary>One player's half: the base and two towers (Player1 at the bottom), each opening a drop zone.</summary>
    static PlayerConfig Side(PlayerSlot slot, float side)
    {
        PlayerConfig config = new PlayerConfig
        {
            PlayerId = slot.ToString(),
            Slot = slot,
            MaxHeroEnergy = 100f,
            MaxEnergyPoints = 10,
            DropZones = new List<DropZoneDefinition>(),
            BaseBuildingPositions = new List<BaseBuildingPosition>()
        };
        string[] ids = { "base", "towerLeft", "towerRight" };
        string[] entities = { "ud_0_01", "ud_0_02", "ud_0_02" };
        float[] xs = { 0f, -6f, 6f };
        for (int i = 0; i < ids.Length; i++)
        {
            Transform location = new GameObject(slot + "_" + ids[i]).transform;
            location.position = new Vector3(xs[i], side * (i == 0 ? 14f : 10f), 0f);
            config.BaseBuildingPositions.Add(new BaseBuildingPosition { Id = ids[i], EntityId = entities[i], Location = location });
            // The building's drop zone lies in front of it. It opens for the building's owner once the building
            // stands, and works out its paths from the enemy's base; the buildings are unit prefabs, which are
            // not here, so the zone stays unlinked.
            Zone(slot + "_" + ids[i] + "_zone", new Vector2(xs[i], side * 8f), new Vector2(6f, 8f)).AllowForPlayerOnEntitySetup = true;
            config.DropZones.Add(new DropZoneDefinition { Id = ids[i], LinkedDropZones = new List<DropZone>() });
        }
        return config;
    }

    static DropZone Zone(string name, Vector2 center, Vector2 size)
    {
        GameObject go = new GameObject(name);
        go.transform.position = center;
        DropZone zone = go.AddComponent<DropZone>();
        zone.WinZoneConditionConfigs = new List<WinZoneConditionConfig>();
        BoxCollider2D box = go.AddComponent<BoxCollider2D>();
        box.size = size;
        box.isTrigger = true;
        return zone;
    }

    /// <summary>Fills a group of UI references with blank children, as the editor's art fills them.</summary>
    static T Art<T>(T group, Transform parent)
    {
        foreach (System.Reflection.FieldInfo f in typeof(T).GetFields())
        {
            if (f.FieldType == typeof(GameObject))
            {
                f.SetValue(group, Child(f.Name, parent));
            }
            else if (typeof(Component).IsAssignableFrom(f.FieldType))
            {
                f.SetValue(group, Child(f.Name, parent).AddComponent(f.FieldType));
            }
        }
        return group;
    }

    static GameObject Child(string name, Transform parent)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        return go;
    }

    static void Field(object target, string name, object value)
    {
        target.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(target, value);
    }

    /// <summary>
    /// An animator controller as the editor assigns it: it enters its first state when it starts, and the next
    /// state once the bool its transition waits for is set.
    /// </summary>
    sealed class AnimatorGraph : MonoBehaviour
    {
        Animator m_animator;
        string m_entry;
        string m_condition;
        string m_next;
        bool m_entered;
        bool m_done;

        public static void On(Animator animator, string entry, string condition, string next)
        {
            AnimatorGraph graph = animator.gameObject.AddComponent<AnimatorGraph>();
            graph.m_animator = animator;
            graph.m_entry = entry;
            graph.m_condition = condition;
            graph.m_next = next;
        }

        void Update()
        {
            if (!m_entered)
            {
                m_entered = true;
                m_animator.Play(m_entry);
            }
            else if (!m_done && m_animator.GetBool(m_condition))
            {
                m_done = true;
                m_animator.Play(m_next);
            }
        }
    }
}
