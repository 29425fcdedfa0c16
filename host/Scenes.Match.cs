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
        RegisterUnitPrefabs();
        // The units' team colours, which the level loads when the scene sets none.
        Resources.Register("LevelUnitColors_default", ScriptableObject.CreateInstance<LevelUnitColorInfo>());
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
    /// A match arena: the level with both players' bases, drop zones and lanes, its managers and its in-match UI.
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
            Of(typeof(WaypointHandler)), Of(typeof(SpawnFormationsLevelDefinition)), Of(typeof(DialogUIHandler)), Of(typeof(DebugGUI)), Of(typeof(PlayerCardsHandler)),
            Of(typeof(CardDragHandler)), Of(typeof(PlayerDeckInputHandler)), Of(typeof(MatchGamesparksHandler)), Of(typeof(DropZoneHandler)));
        MapAreas();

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
        // Each player's camera looks down on the whole field from its own side; Player2's is switched on only
        // when Player2 plays here.
        level.CamPlayer1 = FieldCamera("CamPlayer1", 0f);
        level.CamPlayer2 = FieldCamera("CamPlayer2", 180f);
        level.CamPlayer2.gameObject.SetActive(false);
        level.MainCamera = level.CamPlayer1;
        level.Formations = Object.FindObjectOfType<SpawnFormationsLevelDefinition>();
        level.TotalLevelDimensions = Zone("TotalLevelDimensions", Vector2.zero, new Vector2(20f, 32f));
        // The ground the pointer's ray finds under the finger; nothing is dragged before the finger drags it.
        GameObject ground = new GameObject("Ground");
        ground.tag = "Ground";
        ground.layer = LayerMask.NameToLayer("Ground");
        ground.transform.localScale = new Vector3(20f, 32f, 1f);
        ground.AddComponent<Collider>();
        InputHandler input = Object.FindObjectOfType<InputHandler>();
        input.LayerMask = 1 << ground.layer;
        Object.DestroyImmediate(input.CurrentlyDraggedEntity.gameObject);
        input.CurrentlyDraggedEntity = null;
        Object.FindObjectOfType<IngameUI>().Canvas.worldCamera = level.CamPlayer1;
        Dictionary<Vector2, Waypoint> waypoints = Lanes();
        level.PlayerConfigs = new List<PlayerConfig> { Side(PlayerSlot.Player1, -1f, waypoints), Side(PlayerSlot.Player2, 1f, waypoints) };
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
                spot.transform.position = new Vector3(((int)lane - 1) * 6f, 8f, 0f);
                SpawnPositionInfo info = spot.AddComponent<SpawnPositionInfo>();
                info.lane = lane;
                info.type = type;
            }
        }

        // The in-match panels that animate in and out; the energy bar shows the local player's energy.
        IngameUI ui = Object.FindObjectOfType<IngameUI>();
        ui.CommandPointsBar.PlayerClientTypeToRepresent = PlayerClientType.Server;
        // The commanders' panels: the local player's and the opponent's.
        ui.EnemyCommanderDisplayHandler.PlayerTypeRepresenting = PlayerClientType.OtherPlayer;
        ui.CommandPointsBar.CostIndicatorData = Art(new CommandoPointsBar.UnitCostIndicatorData(), ui.CommandPointsBar.transform);
        // The cards in the hand are UI, each laid out by its rect.
        ui.PlayerCardsHandler.CardHandlers.ForEach(card => card.gameObject.AddComponent<RectTransform>());
        // A unit held over the field shows its name and cost; a card played shows the energy it took, then goes.
        ui.UIElementConfigs = new List<UIElementConfig>
        {
            UIElement(ui, DynamicUIElementType.UnitInfo, Prefab("UnitInfoPrefab", typeof(RectTransform), typeof(UnitInfoElementHandler))),
            UIElement(ui, DynamicUIElementType.EnergyPoints, Prefab("EnergyPointsPrefab", typeof(RectTransform), typeof(EnergyCostsElement)))
        };
        ui.UIElementConfigs[1].Prefab.GetComponent<EnergyCostsElement>().Animator.AddBehaviour(ScriptableObject.CreateInstance<AnimatorFinished>());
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
    /// A tutorial mission's match holds the tutorial's controller with the editor's script: at the start the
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
        ui.UIElementConfigs.Add(UIElement(ui, DynamicUIElementType.Indicator, Prefab("IndicatorPrefab", typeof(RectTransform), typeof(IndicatorUIElement))));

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

    /// <summary>An element of the in-match UI made from its prefab under its own root.</summary>
    static UIElementConfig UIElement(IngameUI ui, DynamicUIElementType type, GameObject prefab)
    {
        return new UIElementConfig { Type = type, Prefab = prefab, RootPos = Child(type + "Root", ui.transform).AddComponent<RectTransform>() };
    }

    /// <summary>
    /// The field's areas under their handler, as the editor lays them: a trigger box over each lane, from one end
    /// of the field to the other, that keeps the units standing in it.
    /// </summary>
    static void MapAreas()
    {
        GameObject handler = new GameObject("MapAreaHandler");
        foreach (AreaPosition lane in new[] { AreaPosition.LeftLane, AreaPosition.RightLane })
        {
            GameObject area = Child(lane.ToString(), handler.transform);
            area.transform.position = new Vector3(lane == AreaPosition.LeftLane ? -6f : 6f, 0f, 0f);
            area.AddComponent<MapAreaElement>().AreaPosition = lane;
            area.AddComponent<Triggerable2DColliderRelay>();
            BoxCollider2D box = area.AddComponent<BoxCollider2D>();
            box.size = new Vector2(8f, 32f);
            box.isTrigger = true;
        }
        handler.AddComponent<MapAreaHandler>();
    }

    /// <summary>A camera tagged as the main one, above the field's middle and turned to face it from one side.</summary>
    static Camera FieldCamera(string name, float turn)
    {
        GameObject go = new GameObject(name);
        go.tag = "MainCamera";
        go.transform.position = new Vector3(0f, 0f, -10f);
        go.transform.rotation = Quaternion.Euler(0f, 0f, turn);
        Camera camera = go.AddComponent<Camera>();
        camera.orthographicSize = 16f;
        return camera;
    }

    /// <summary>
    /// The lanes: a left and a right one (x -6 and 6) with waypoints at y -6, 0 and 6, each end linked to a
    /// waypoint before a base (y -11 and 11). Every link goes both ways, with its length as its distance.
    /// </summary>
    static Dictionary<Vector2, Waypoint> Lanes()
    {
        Dictionary<Vector2, Waypoint> waypoints = new Dictionary<Vector2, Waypoint>();
        WaypointHandler handler = Object.FindObjectOfType<WaypointHandler>();
        Waypoint At(float x, float y)
        {
            Vector2 at = new Vector2(x, y);
            if (!waypoints.ContainsKey(at))
            {
                GameObject go = new GameObject("Waypoint_" + x + "_" + y);
                go.transform.SetParent(handler.transform, false);
                go.transform.position = at;
                CircleCollider2D touch = go.AddComponent<CircleCollider2D>();
                touch.isTrigger = true;
                waypoints[at] = go.AddComponent<Waypoint>();
            }
            return waypoints[at];
        }
        void Link(Waypoint a, Waypoint b)
        {
            float distance = Vector2.Distance(a.transform.position, b.transform.position);
            handler.WaypointRelations.Add(new WaypointRelation(a, b, distance));
            handler.WaypointRelations.Add(new WaypointRelation(b, a, distance));
        }
        foreach (float x in new[] { -6f, 6f })
        {
            Link(At(0f, -11f), At(x, -6f));
            Link(At(x, -6f), At(x, 0f));
            Link(At(x, 0f), At(x, 6f));
            Link(At(x, 6f), At(0f, 11f));
        }
        return waypoints;
    }

    /// <summary>
    /// One player's half: the base and two towers (Player1 at the bottom), each opening a drop zone in front of
    /// it for its owner once it stands; the enemy may drop there too once it has destroyed the building. A unit
    /// dropped in its own zone starts on the nearest lane waypoint of that half, an enemy's on the one before the base.
    /// </summary>
    static PlayerConfig Side(PlayerSlot slot, float side, Dictionary<Vector2, Waypoint> waypoints)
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
        Transform zones = Object.FindObjectOfType<DropZoneHandler>().transform;
        for (int i = 0; i < ids.Length; i++)
        {
            Transform location = new GameObject(slot + "_" + ids[i]).transform;
            location.position = new Vector3(xs[i], side * (i == 0 ? 14f : 10f), 0f);
            config.BaseBuildingPositions.Add(new BaseBuildingPosition
            {
                Id = ids[i], EntityId = entities[i], Location = location, AdditionalDataCollection = new List<StringToStringMapping>()
            });
            DropZone zone = Zone(slot + "_" + ids[i] + "_zone", new Vector2(xs[i], side * 8f), new Vector2(6f, 8f));
            zone.transform.SetParent(zones, true);
            zone.AllowForPlayerOnEntitySetup = true;
            zone.WinZoneConditionConfigs.Add(new WinZoneConditionConfig
            {
                Type = DropZoneType.AllowOtherPlayerOnDestroy, InfluenceType = ConditionInfluenceType.AND, OriginalPlayerOwner = slot, EntityCountNeededToWinZone = 1
            });
            List<Waypoint> starts = (i == 0 ? new[] { -6f, 6f } : new[] { xs[i] }).Select(x => waypoints[new Vector2(x, side * 6f)]).ToList();
            Field(zone, "InitialWaypointsPerPlayer", new List<InitialWaypointsForPlayer>
            {
                new InitialWaypointsForPlayer { PlayerSlot = slot, InitialPathWaypoints = starts },
                new InitialWaypointsForPlayer { PlayerSlot = Player.GetEnemySlotForSlot(slot), InitialPathWaypoints = new List<Waypoint> { waypoints[new Vector2(0f, side * 11f)] } }
            });
            config.DropZones.Add(new DropZoneDefinition { Id = ids[i], LinkedDropZones = new List<DropZone> { zone } });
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
