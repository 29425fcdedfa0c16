using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

// More rules of the match through the game's own classes: the AI side's card choice from its energy,
// an entity's health against its stat mods and shield, a player's unit-damage reports and an arc attack's reach.
public class MatchRuleTests2 : MatchRuleTestBase, System.IDisposable
{
    public MatchRuleTests2()
    {
        NewAppData().playerProfile = new ProfileData();
        GameManager.Instance.CurrentMatchConfig = new MatchConfig(string.Empty, "Arena1_Match", MatchMode.PvP, GameMode.Random, MatchType.MultiplayerVsNPC);
    }

    public new void Dispose()
    {
        SpawnFormationsLevelDefinition.instance = null;
        base.Dispose();
    }

    static unitData Card(string id, int cost)
    {
        return new unitData
        {
            uniqueID = id, prefabIDs = id, skinIDs = id, unitType = "Ground", entityType = "Troop", cardType = "Normal",
            weaponTargetType = "EnemyUnits", AIInfo = "Normal", count = 1, cost = cost, maxHealth = 100
        };
    }

    /// <summary>
    /// The AI side of a match against an NPC, set up by the player as the level does, with one spawn spot.
    /// Its hand holds the given cards in order, and the last one is previewed.
    /// </summary>
    EntireAI AISide(float energy, params string[] cycle)
    {
        GlobalAppData data = GlobalAppData.instance;
        data.unitsDictionary["u_cheap"] = Card("u_cheap", 3);
        data.unitsDictionary["u_dear"] = Card("u_dear", 8);
        data.unitsDictionary["u_next"] = Card("u_next", 9);
        data.commanderDataDictionary["cd_t"] = new CommanderData { heroPercentageFillupSpeed = 1f, heroPercentageLevelMultiplikator = 1f };
        data.allBotDataDictionary["bot_t"] = new multiplayerBotData
        {
            uniqueID = "bot_t", enemyName = "Bot", enemyLevel = 1, commander = "cd_t", enemyHandSize = 2,
            unitData = "u_cheap:u_dear:u_next", unitLevel = "1:1:1", enemyEnergyMultiplier = 1f
        };
        typeof(GameManager).GetProperty("MatchedNPC").SetValue(GameManager.Instance, new NPCDefinition { NPCId = "bot_t" });
        new GameObject("Map").AddComponent<MapAreaHandler>();
        new GameObject("Formations").AddComponent<SpawnFormationsLevelDefinition>().SpawnFormations =
            new List<SpawnFormations> { new SpawnFormations { Positions = new List<Vector2> { Vector2.zero } } };
        GameObject spots = new GameObject("AISpawnSpots") { tag = "AISpawnSpots" };
        GameObject spot = new GameObject("spot");
        spot.transform.SetParent(spots.transform);
        SpawnPositionInfo info = spot.AddComponent<SpawnPositionInfo>();
        info.lane = Lane.left;
        info.type = UnitSpawnType.spawn;
        info.dropzone = Dropzone.start;

        Player enemy = new Player { Slot = PlayerSlot.Player1, OwnedEntities = new List<Entity>(), BaseEntitites = new List<Entity>() };
        Player bot = new Player();
        level.Players = new List<Player> { enemy, bot };
        bot.Setup(new PlayerConfig { Slot = PlayerSlot.Player2, Type = PlayerType.AI, EnergyGenSpeedBase = 0.5f, MaxEnergyPoints = 10 }, 1);
        EntireAI ai = (EntireAI)bot.AI;
        Hand(ai).SetPlayerDeckCycle(new List<string>(cycle));
        bot.CurrentEnergyPoints = energy;
        ai.NextCardEnergyTarget = (int)energy;
        return ai;
    }

    static PlayerDeckHandler Hand(PlayerAIBase ai)
    {
        return (PlayerDeckHandler)typeof(PlayerAIBase).GetField("DeckHandler", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(ai);
    }

    // From its hand it plays a card its energy covers with a point to spare (its units are prefabs, not
    // made here): the card goes to the back of the cycle, the previewed one takes its place, and the next
    // energy target is drawn for the second card.
    [Fact]
    public void TheAIPlaysTheCardItsEnergyCoversAndLeavesTheOneItCannotAfford()
    {
        EntireAI ai = AISide(5f, "u_dear", "u_cheap", "u_next");
        Engine.Frame();

        ai.UpdateAIBehaviour();

        Assert.Equal(new[] { "u_dear", "u_next", "u_cheap" }, Hand(ai).PlayerHandCycle);
        Assert.InRange(ai.NextCardEnergyTarget, 6, 9);
    }

    // Energy equal to the cost is not enough; with nothing playable it plays nothing and waits for one
    // more energy point.
    [Fact]
    public void WithEnergyOnlyEqualToTheCheapestCostTheAIWaitsForOneMorePoint()
    {
        EntireAI ai = AISide(3f, "u_dear", "u_cheap", "u_next");
        Engine.Frame();

        ai.UpdateAIBehaviour();

        Assert.Equal(new[] { "u_dear", "u_cheap", "u_next" }, Hand(ai).PlayerHandCycle);
        Assert.Equal(4, ai.NextCardEnergyTarget);
    }

    /// <summary>A unit as the level sets it up: its model built from the config, with no view id yet.</summary>
    static EntityModel Unit(int maxHealth, int maxShield)
    {
        GameObject go = new GameObject("unit");
        Entity entity = go.AddComponent<Entity>();
        go.AddComponent<PhotonView>();
        EntityModel model = entity.Model = go.AddComponent<EntityModel>();
        model.RootObject = go;
        model.GenericData = new Utils.SerializableDataCollection();
        model.Setup(new EntityConfig
        {
            UniqueID = "u_1", UnitType = UnitType.Ground, MaxHealth = maxHealth,
            ShieldInfo = new ShieldInfo { Type = maxShield > 0 ? ShieldType.LimitedArc : ShieldType.None, MaxAmount = maxShield }
        }, null);
        return model;
    }

    // A hit meant for the shield empties the shield first and the rest comes off health; a hit past the
    // shield leaves it whole. Healing stops at the max health.
    [Fact]
    public void TheShieldAbsorbsWhatItHoldsAndHealingStopsAtMaxHealth()
    {
        EntityModel model = Unit(100, 10);
        Assert.Equal(new[] { 100f, 10f }, new[] { model.CurrentHealth.AsFloat(), model.CurrentShield.AsFloat() });

        model.AdjustHealth(-25f, false, true);
        Assert.Equal(new[] { 85f, 0f }, new[] { model.CurrentHealth.AsFloat(), model.CurrentShield.AsFloat() });

        model.SyncSetHealth(85f, 10f, false);
        model.AdjustHealth(-20f);
        Assert.Equal(new[] { 65f, 10f }, new[] { model.CurrentHealth.AsFloat(), model.CurrentShield.AsFloat() });

        model.AdjustHealth(50f);
        Assert.Equal(100f, model.CurrentHealth.AsFloat());
    }

    // A timed MaxHealth mod on the unit lets healing go past the config's health while it runs; once it
    // expires the limit is the config's again and the next heal brings health down to it.
    [Fact]
    public void AMaxHealthModRaisesTheHealLimitUntilItExpires()
    {
        EntityModel model = Unit(100, 0);
        model.AddStatMod(StatModDefinition.GetTimedModWithName("MaxHealth", 50, 1f, StatModInfluenceType.Additional), OriginDefinition.GetStandardUndefinedOrigin());

        model.AdjustHealth(80f);
        Assert.Equal(150, model.MaxHealth);
        Assert.Equal(150f, model.CurrentHealth.AsFloat());

        Engine.Frame();
        Engine.Frame();
        Engine.Frame();
        Assert.Equal(100, model.MaxHealth);
        model.AdjustHealth(1f);
        Assert.Equal(100f, model.CurrentHealth.AsFloat());
    }

    // A listener that subscribes to a player's unit damage after the unit joined the player is still told
    // when that unit is hit.
    [Fact]
    public void AListenerAddedAfterAUnitJoinedItsPlayerIsToldOfTheUnitsDamage()
    {
        AISide(5f);
        Player bot = level.Players[1];
        EntityModel model = Unit(100, 0);
        model.IsGhost = false;  // placed on the field, no longer the drop preview
        bot.AddEntity(model.OwnEntity, false);
        float told = 0f;
        bot.OnUnitDamaged += (entity, damage, self) => told += damage;

        model.AdjustHealth(-25f);

        Assert.Equal(25f, told);
    }

    // An arc attack as a flame thrower makes it (accuracy 1, aimed at its target) finds an entity inside
    // the arc's far part, off the line of aim.
    [Fact]
    public void AnArcAttackFindsAnEntityInsideItsArc()
    {
        GameObject go = new GameObject("unit");
        Entity entity = go.AddComponent<Entity>();
        go.AddComponent<CircleCollider2D>().radius = 0.05f;
        go.transform.position = new Vector3(1.5f, 0.7f, 0f);

        Assert.Equal(new[] { entity }, PhysicsHelper.GetEntitiesInArc(Vector2.zero, new Vector2(3f, 0f), 30f, 2f, 1f));
    }
}

// The tutorial's menu, where a player who has played but not finished the tutorial is sent.
public class TutorialMenuTests
{
    [Fact]
    public void APlayerWithCampaignProgressButNoTutorialGetsTheTutorialsPhaseOneStageAtATime()
    {
        // The record holds the first tutorial mission played, but not the tutorial's completion mission.
        string device = HostRun.NewPlayer(HostRun.SkipTutorial, record =>
            record["custom"]["campaignMissionStats"] = System.Text.Json.Nodes.JsonNode.Parse("{\"m_00_001\":1}"));

        List<string> log = HostRun.RunHost(device, "frames 30\ntree TutorialDialogueBoxHandler\ntap TutorialUIManager.OnTutorialButtonPressed btnMap\n" +
            "tap TutorialUIManager.OnTutorialButtonPressed btnDeck\nframes 90\ntree TutorialDialogueBoxHandler\n" +
            "tap TutorialUIManager.OnTutorialButtonPressed btnMap\nframes 5\ntree TutorialPhaseHandler\n");

        int at = log.IndexOf("[Engine] Loading scene 9 'TutorialScene' (Single)");
        Assert.True(at > 0);
        // One played tutorial mission (of arena 0, difficulty 0): phase 0 begins with its first stage's message.
        at = log.IndexOf("tree TutorialDialogueBoxHandler", at);
        Assert.Equal("    TxtMsgContent: Open your deck to see your cards.", log[at + 2]);
        // A button other than the stage's own does nothing; the stage's button moves on to the next.
        at = log.IndexOf("tree TutorialDialogueBoxHandler", at + 1);
        Assert.Equal("    TxtMsgContent: Now back to the map for your next mission.", log[at + 2]);
        // The last stage's button ends the phase.
        at = log.IndexOf("Warning: END OF CURRENT NUF PHASE", at);
        Assert.True(at > 0);
        Assert.Equal("tree: no live TutorialPhaseHandler", log[at + 1]);
        Assert.DoesNotContain(log, l => l.StartsWith("Exception"));
    }
}
