/*
 * Checks the rule code on its own, outside any match or menu run. RuleTestBase sets the engine's
 * frame step to half a second, so the stat-mod tests count time in whole frames and restore the
 * usual step afterwards. NewAppData installs an empty, inactive data holder as the singleton;
 * tests then fill only the tables a lookup needs. MatchRuleTestBase adds an inactive Level and
 * GameManager through reflection and clears both before the base cleanup. The SecuredInt and
 * TimeHelper classes need no engine, so they skip the base; the TimeHelper class instead changes
 * the process time zone for each test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// Tests of the rules the game's core files rest on: stat mods, card upgrades and player levels,
// SecuredInt, TimeHelper and health in fixed point. Each class resets the engine and the data
// singleton so the boot test still finds a clean process.
public abstract class RuleTestBase : IDisposable
{
    protected RuleTestBase()
    {
        Engine.Reset();
        // Each Engine.Frame then advances half a second: one frame reaches the middle of a
        // one-second mod, and two frames end it.
        Engine.FrameStep = 0.5f;
    }

    public void Dispose()
    {
        // Cleared first, so a later test or the boot test never finds a holder left over from this
        // one.
        GlobalAppData.instance = null;
        Engine.Reset();
        // Restores the step of 30 frames per second that other runs assume.
        Engine.FrameStep = 1f / 30f;
    }

    // An inactive object gets no Awake, so the data holder is filled here as the loader would.
    protected static GlobalAppData NewAppData()
    {
        GameObject go = new GameObject("data");
        go.SetActive(false);
        GlobalAppData data = go.AddComponent<GlobalAppData>();
        // Static lookups such as StatModData.GetStatModDefForId take no data argument, so they
        // reach these tables through the singleton.
        GlobalAppData.instance = data;
        return data;
    }
}

// A match's Level and GameManager, inactive (no Awake), set as the singletons the match code reads.
public abstract class MatchRuleTestBase : RuleTestBase, IDisposable
{
    protected readonly Level level;

    protected MatchRuleTestBase()
    {
        GameObject go = new GameObject("Level");
        go.SetActive(false);
        level = go.AddComponent<Level>();
        // Level keeps its instance in a private static field, so it is set by reflection; the same
        // field is nulled again in Dispose.
        typeof(Level).GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, level);
        GameObject manager = new GameObject("GameManager");
        manager.SetActive(false);
        typeof(GameManager).GetProperty("Instance").SetValue(null, manager.AddComponent<GameManager>());
    }

    /// <summary>
    /// Because this class lists IDisposable again, xUnit's interface call lands here rather than on
    /// the hidden base method. This method clears the match singletons, then runs the base cleanup.
    /// </summary>
    public new void Dispose()
    {
        typeof(Level).GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        typeof(GameManager).GetProperty("Instance").SetValue(null, null);
        base.Dispose();
    }
}

public class StatModRuleTests : RuleTestBase
{
    /// <summary>
    /// One shared origin for every test where the origin is not checked.
    /// </summary>
    static readonly OriginDefinition Origin = OriginDefinition.GetStandardUndefinedOrigin();

    /// <summary>
    /// The engine advances before each Update, so the system always sees the new time; with the
    /// half-second step, n frames cover n/2 seconds.
    /// </summary>
    static void Run(StatModSystem system, int frames)
    {
        for (int i = 0; i < frames; i++)
        {
            Engine.Frame();
            system.Update();
        }
    }

    [Fact]
    public void AdditionsAreSummedBeforeFactorsWhateverTheOrderTheyCameIn()
    {
        StatModSystem system = new StatModSystem();
        float reported = -1;
        system.OnStatModValueChanged += (name, value) => reported = value;

        // The factor comes first, but the result is (10 + 5) × 2 = 30, not 10 × 2 + 5 = 25.
        // Additions are summed before factors apply.
        system.AddStatMod(StatModDefinition.GetPermamentModWithName("Damage", 2, StatModInfluenceType.Multiplicative), Origin);
        system.AddStatMod(StatModDefinition.GetPermamentModWithName("Damage", 10, StatModInfluenceType.Additional), Origin);
        system.AddStatMod(StatModDefinition.GetPermamentModWithName("Damage", 5, StatModInfluenceType.Additional), Origin);

        Assert.Equal(30f, system.GetStatValue("Damage"));
        Assert.Equal(30f, reported);
        // A stat with no mods reads as 0 rather than failing.
        Assert.Equal(0f, system.GetStatValue("Armor"));
    }

    [Fact]
    public void TimedModEndsAfterItsDurationWhileThePermanentOneStays()
    {
        StatModSystem system = new StatModSystem();
        List<string> expired = new List<string>();
        system.OnStatModExpired += expired.Add;
        system.AddStatMod(StatModDefinition.GetPermamentModWithName("MoveSpeed", 10, StatModInfluenceType.Additional), Origin);
        system.AddStatMod(StatModDefinition.GetTimedModWithName("MoveSpeed", 5, 1f, StatModInfluenceType.Additional), Origin);

        // At 0.5 s the one-second buff still counts: 10 + 5 = 15. At 1.0 s it is gone, and the
        // expiry is announced once only.
        Run(system, 1);
        Assert.Equal(15f, system.GetStatValue("MoveSpeed"));
        Run(system, 1);
        Assert.Equal(10f, system.GetStatValue("MoveSpeed"));
        Assert.Equal(new[] { "MoveSpeed" }, expired);
        Run(system, 10);
        Assert.Equal(10f, system.GetStatValue("MoveSpeed"));
        Assert.Single(expired);
    }

    [Theory]
    [InlineData(2f, 4, false)]
    [InlineData(0f, 6, true)]
    public void TickingModTicksEachIntervalWithItsOriginAndEndsOnlyWhenItHasADuration(float duration, int ticks, bool alive)
    {
        StatModSystem system = new StatModSystem();
        List<OriginDefinition> origins = new List<OriginDefinition>();
        system.OnStatModTicked += (mod, origin) => origins.Add(origin);
        OriginDefinition burner = OriginDefinition.GetStandardBehaviourOrigin("burner", null);
        // The tick interval is 0.5 s, and six frames make 3 s. With a 2 s duration it ticks at
        // 0.5, 1.0, 1.5 and 2.0, then ends. With a duration of 0 it ticks on all six frames and
        // stays, still adding its 3.
        system.AddStatMod(StatModDefinition.GetTickingModWithName("DamageOverTime", 3, duration, 0.5f, StatModInfluenceType.Additional), burner);

        Run(system, 6);

        Assert.Equal(ticks, origins.Count);
        Assert.All(origins, o => Assert.Equal("burner", o.BehaviourId));
        Assert.Equal(alive, system.HasStat("DamageOverTime"));
        Assert.Equal(alive ? 3f : 0f, system.GetStatValue("DamageOverTime"));
    }

    [Fact]
    public void ResetLifeTimeAddsAMissingModAndOtherwiseRunsTheTickingOneForTheNewDurationFromNow()
    {
        StatModSystem system = new StatModSystem();
        int ticks = 0;
        system.OnStatModTicked += (mod, origin) => ticks++;
        StatModDefinition burn = StatModDefinition.GetTickingModWithName("DamageOverTime", 3, 2f, 0.5f, StatModInfluenceType.Additional);

        // The first call adds the missing mod. After 1.5 s it has ticked 3 times. The second call
        // restarts its 2 s from 1.5 s, so it ends at 3.5 s, after 4 more ticks, 7 in all.
        system.OverrideStatMod(burn, Origin, StatModOverrideType.ResetLifeTime);
        Run(system, 3);
        system.OverrideStatMod(burn, Origin, StatModOverrideType.ResetLifeTime);
        Run(system, 3);
        Assert.True(system.HasStat("DamageOverTime"), "1.5s + 2s: still running at 3s");
        Run(system, 1);

        Assert.False(system.HasStat("DamageOverTime"));
        Assert.Equal(7, ticks);
    }

    [Fact]
    public void ReplaceSwapsTheModInsteadOfStacking()
    {
        StatModSystem system = new StatModSystem();
        system.AddStatMod(StatModDefinition.GetPermamentModWithName("Armor", 5, StatModInfluenceType.Additional), Origin);

        // Replace leaves 7, where stacking would give 12.
        system.OverrideStatMod(StatModDefinition.GetPermamentModWithName("Armor", 7, StatModInfluenceType.Additional), Origin, StatModOverrideType.Replace);

        Assert.Equal(7f, system.GetStatValue("Armor"));
    }

    [Fact]
    public void RemoveTakesOutOnlyTheModMatchingTheDefinition()
    {
        StatModSystem system = new StatModSystem();
        List<string> expired = new List<string>();
        system.OnStatModExpired += expired.Add;
        system.AddStatMod(StatModDefinition.GetPermamentModWithName("MaxHealth", 100, StatModInfluenceType.Additional), Origin);
        StatModDefinition buff = StatModDefinition.GetTimedModWithName("MaxHealth", 20, 5f, StatModInfluenceType.Additional);
        system.AddStatMod(buff, Origin);

        // Same stat and duration but a different value: the buff does not match, so nothing is
        // removed and no expiry is announced.
        system.RemoveStatMod(StatModDefinition.GetTimedModWithName("MaxHealth", 30, 5f, StatModInfluenceType.Additional));
        Assert.Equal(120f, system.GetStatValue("MaxHealth"));
        system.RemoveStatMod(buff);

        Assert.Equal(100f, system.GetStatValue("MaxHealth"));
        Assert.Equal(new[] { "MaxHealth" }, expired);
    }

    [Fact]
    public void AModOfTypeNoneIsNotAdded()
    {
        StatModSystem system = new StatModSystem();
        bool changed = false;
        system.OnStatModValueChanged += (name, value) => changed = true;

        // A definition of type None is dropped without a stat entry or a change event.
        system.AddStatMod(new StatModDefinition { StatName = "Stun", Value = 1, Type = StatModType.None }, Origin);

        Assert.False(system.HasStat("Stun"));
        Assert.False(changed);
    }

    [Theory]
    [InlineData("RelativeToDamage", 0.5f, 40, 1, 20f, 10f)]
    [InlineData("Absolute", 0.5f, 40, 1, 0.5f, 10f)]
    [InlineData("Absolute", 2f, 0, 3, 2f, 12.1f)]
    public void DataRowGivesADefinitionScaledByDamageAndLevel(string valueType, float value, int effectValue, int level, float expectedValue, float expectedDuration)
    {
        GlobalAppData data = NewAppData();
        data.statModsDictionary["smd_1"] = new StatModData
        {
            statName = "Stun", valueType = valueType, value = value, duration = 10f, tickInterval = 0.5f,
            type = "Ticking", influenceType = "Additional", influenceTarget = "Player"
        };

        // RelativeToDamage scales the value by the effect value: 0.5 × 40 = 20. Absolute keeps the
        // row's value whatever the level. Level 1 keeps the row's 10 s duration, while level 3
        // lengthens it to 12.1 s.
        StatModDefinition def = StatModData.GetStatModDefForId("smd_1", effectValue, level);

        Assert.Equal(expectedValue, def.Value, 3);
        Assert.Equal(expectedDuration, def.Duration, 3);
        Assert.Equal(StatModType.Ticking, def.Type);
        Assert.Equal(InfluenceTarget.Player, def.InfluenceTarget);
        Assert.Equal("smd_1", def.UniqueId);
    }
}

public class ProgressionRuleTests : RuleTestBase
{
    static GlobalAppData WithUpgradeMatrix(int rarity, int cardLevel)
    {
        GlobalAppData data = NewAppData();
        // The rows hold costs per rarity column. Epic has amounts only from level 2, and special
        // only at level 3.
        data.cardUpgradeMatrices.Add(new cardUpgradeMatrix { cardLevel = 1, common_Amount = 2, common_Gold = 10, rare_Amount = 1, rare_Gold = 50 });
        data.cardUpgradeMatrices.Add(new cardUpgradeMatrix { cardLevel = 2, common_Amount = 4, common_Gold = 20, rare_Amount = 2, rare_Gold = 150, epic_Amount = 1, epic_Gold = 400, epic_XP = 25 });
        data.cardUpgradeMatrices.Add(new cardUpgradeMatrix { cardLevel = 3, common_Amount = 10, common_Gold = 50, rare_Amount = 4, rare_Gold = 400, epic_Amount = 2, epic_Gold = 1000, epic_XP = 50, special_Amount = 1, special_Gold = 4000 });
        // The private preparation step runs after all rows are in, since the lookup works from
        // what it prepares.
        typeof(GlobalAppData).GetMethod("PrepareUpgradeMatrix", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(data, null);
        data.unitsDictionary["u1"] = new unitData { uniqueID = "u1", rarity = rarity };
        data.playerProfile = new ProfileData
        {
            cardCollection = new Dictionary<string, CardCollectionInfo> { { "u1", new CardCollectionInfo { uniqueID = "u1", level = cardLevel } } }
        };
        return data;
    }

    // Each rarity skips the rows where it needs no cards, so its list index is its own level.
    [Theory]
    [InlineData(0, 0, 0, 10)]
    [InlineData(1, 0, 1, 150)]
    [InlineData(2, 0, 0, 400)]
    [InlineData(2, 1, -1, 1000)]
    [InlineData(2, 0, 2, -1)]
    [InlineData(3, 0, 0, 4000)]
    [InlineData(3, 0, 1, -1)]
    public void UpgradeCostComesFromTheCardsRarityColumnAndLevel(int rarity, int ownedLevel, int askedLevel, int expectedGold)
    {
        // Traced cases: rarity 1 at level 1 finds the second rare row, 150 gold. Rarity 2 at level
        // 0 finds its first row (the matrix's level 2), 400. Asked level -1 uses the owned level
        // 1, giving 1000. Epic has no third row, so level 2 gives no step.
        GlobalAppData data = WithUpgradeMatrix(rarity, ownedLevel);

        UpgradeInformation info = data.GetUpgradeInfo("u1", askedLevel);

        // -1 stands for a lookup with no upgrade step.
        Assert.Equal(expectedGold, info.upgInfo == null ? -1 : info.upgInfo.scCost);
        // The owned card comes back whether or not a next step exists.
        Assert.Equal(ownedLevel, info.cardInfo.level);
    }

    [Fact]
    public void NoUpgradeInfoForACardThePlayerDoesNotOwn()
    {
        GlobalAppData data = WithUpgradeMatrix(0, 0);
        // The unit exists in the game data, but the collection has no entry for it, so the result
        // is null.
        data.unitsDictionary["u2"] = new unitData { uniqueID = "u2" };

        Assert.Null(data.GetUpgradeInfo("u2"));
    }

    static GlobalAppData WithLevels()
    {
        GlobalAppData data = NewAppData();
        // Rows are added out of order, so the lookups must not rely on list position.
        data.playerLevelConfigs.Add(new playerLevelConfig { playerLevel = 2, xpBase = 100, xpNext = 300 });
        data.playerLevelConfigs.Add(new playerLevelConfig { playerLevel = 3, xpBase = 300, xpNext = 600 });
        data.playerLevelConfigs.Add(new playerLevelConfig { playerLevel = 1, xpBase = 0, xpNext = 100 });
        return data;
    }

    // Both lookups (profile and ladder) share the rule: xpBase <= xp < xpNext, else the top level.
    [Theory]
    [InlineData(0, 1)]
    [InlineData(99, 1)]
    [InlineData(100, 2)]
    [InlineData(599, 3)]
    [InlineData(5000, 3)]
    public void LevelIsTheRangeHoldingTheXpOrTheTopLevelPastThem(int xp, int level)
    {
        GlobalAppData data = WithLevels();
        data.playerProfile = new ProfileData { xp = xp };

        // 100 is level 2's xpBase and so already level 2. 5000 lies past every row and falls back
        // to the top level, 3.
        Assert.Equal(level, data.GetLevelForXP(xp));
        Assert.Equal(level, data.GetPlayerLevelInfo().playerLevel);
    }

    [Fact]
    public void XpGivenForALevelLeadsBackToThatLevel()
    {
        GlobalAppData data = WithLevels();

        foreach (int level in new[] { 1, 2, 3 })
        {
            // The xp given for a level must fall inside that level's own range.
            Assert.Equal(level, data.GetLevelForXP(data.GetXPForLevel(level)));
        }
        // A level with no row gives 0 xp.
        Assert.Equal(0, data.GetXPForLevel(9));
    }
}

public class SecuredIntRuleTests
{
    [Theory]
    [InlineData(0)]
    [InlineData(-1)]
    [InlineData(123456)]
    [InlineData(int.MaxValue)]
    [InlineData(int.MinValue)]
    public void ValueSurvivesTheRoundTripAndPrintsAsTheInt(int value)
    {
        // Round-trips through the conversions, including both int extremes.
        SecuredInt secured = value;

        Assert.Equal(value, (int)secured);
        Assert.Equal(value.ToString(), secured.ToString());
    }

    [Fact]
    public void TheValueIsNotKeptInPlainMemory()
    {
        // Reads every instance field, public or not, to look for the plain value.
        FieldInfo[] fields = typeof(SecuredInt).GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
        int plain = 0;
        for (int i = 0; i < 20; i++)
        {
            object boxed = new SecuredInt(4242);
            plain += fields.Count(f => 4242.Equals(f.GetValue(boxed)));
        }

        // Up to two chance matches across 20 values still pass.
        Assert.True(plain < 3, "the stored bits differ from the value");
    }
}

public class TimeHelperRuleTests : IDisposable
{
    // A zone far from UTC, so that mixing local and UTC times shows.
    public TimeHelperRuleTests()
    {
        // Kolkata is UTC+5:30, so a zoneless time read as local would be 5.5 hours off. Clearing
        // the cache makes the new TZ take effect for this test.
        Environment.SetEnvironmentVariable("TZ", "Asia/Kolkata");
        TimeZoneInfo.ClearCachedData();
    }

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("TZ", null);
        TimeZoneInfo.ClearCachedData();
    }

    static string ZonelessUtc(double secondsFromNow)
    {
        // Formatted with no zone suffix, like the backend's times.
        return DateTime.UtcNow.AddSeconds(secondsFromNow).ToString("yyyy-MM-ddTHH:mm:ss.fff");
    }

    [Theory]
    [InlineData("2020-03-04T05:06:07")]
    [InlineData("2020-03-04T05:06:07Z")]
    [InlineData("2020-03-04T10:36:07+05:30")]
    public void BackendTimesAreUtcUnlessTheyNameAZone(string text)
    {
        DateTime expected = new DateTime(2020, 3, 4, 5, 6, 7, DateTimeKind.Utc);

        // The zoneless and Z forms read as 05:06:07 UTC. The +05:30 form is shifted to that same
        // instant. The default call returns that instant as local time.
        DateTime utc = TimeHelper.ParseStringToTime(text, true);
        DateTime local = TimeHelper.ParseStringToTime(text);

        Assert.Equal(expected, utc);
        Assert.Equal(DateTimeKind.Utc, utc.Kind);
        Assert.Equal(DateTimeKind.Local, local.Kind);
        Assert.Equal(expected, local.ToUniversalTime());
    }

    [Theory]
    [InlineData(null)]
    [InlineData("")]
    [InlineData("not a time")]
    public void UnreadableTimesGiveMinValue(string text)
    {
        // Null, empty and unreadable text all give MinValue instead of an exception.
        Assert.Equal(DateTime.MinValue, TimeHelper.ParseStringToTime(text));
    }

    [Theory]
    [InlineData(3723, "1:02:03")]
    [InlineData(90000, "25:00:00")]
    [InlineData(123, "02:03")]
    [InlineData(-5, "00:00")]
    public void CountdownClockShowsHoursOnlyWhenThereAreSome(int seconds, string expected)
    {
        // 3723 s = 1 h 2 m 3 s, shown with unpadded hours. 90000 s shows 25 hours, with no days.
        // Under an hour, only minutes and seconds appear, and negative values show 00:00.
        Assert.Equal(expected, TimeHelper.GetFormattedTimeRemaining(seconds));
    }

    [Theory]
    [InlineData(190800, "2d 5h")]
    [InlineData(11520, "3h 12m")]
    [InlineData(307, "5m 7s")]
    [InlineData(45, "45s")]
    [InlineData(-100, "0s")]
    public void RemainingTimeShowsTheTwoLargestUnitsOfALocalTarget(int seconds, string expected)
    {
        // 190800 s = 2 × 86400 + 5 × 3600, shown as "2d 5h"; smaller units are dropped. The extra
        // half second keeps the target above the whole second until the call reads the clock.
        Assert.Equal(expected, TimeHelper.GetRemainingTimeString(DateTime.Now.AddSeconds(seconds + 0.5)));
    }

    [Fact]
    public void TimeAgoReadsTheBackendTimeAsUtc()
    {
        // Read as local time, this backend time would be 5.5 hours off and would not give 3h 12m.
        Assert.Equal("3h 12m ago", TimeHelper.GetTimeAgoString(ZonelessUtc(-11520.5)));
    }

    [Theory]
    [InlineData(100.5, 100)]
    [InlineData(-100, 0)]
    public void UpgradeCountdownIsTheWholeSecondsLeftAndNeverNegative(double secondsFromNow, int expected)
    {
        CardUpgradeInfo upgrade = new CardUpgradeInfo { UpgradeFinishTime = ZonelessUtc(secondsFromNow) };

        // 100.5 s left shows as 100 whole seconds, and a finish time already past gives 0.
        Assert.Equal(expected, upgrade.GetSecondsUntilFinished());
    }

    [Fact]
    public void UnixMillisecondsCountFromTheUtcEpoch()
    {
        DateTime time = TimeHelper.GetTimeFromUnixTimeStamp(1500000000123d);

        Assert.Equal(DateTimeKind.Local, time.Kind);
        // The stamp counts milliseconds from the UTC epoch, and the result comes back as local
        // time.
        Assert.Equal(new DateTime(2017, 7, 14, 2, 40, 0, 123, DateTimeKind.Utc), time.ToUniversalTime());
    }
}

public class HealthRuleTests : RuleTestBase
{
    // Health is stored in fixed point: below zero it is floored, damage is reported as the raw
    // loss of shield plus health, and the shield's break and return are announced.
    [Theory]
    [InlineData(20f, 10f, -30f, 0f, 0f, 60f, true, false)]
    [InlineData(20.5f, 10f, 7.25f, 0f, 7.25f, 23.25f, true, false)]
    [InlineData(20f, 0f, 35f, 5f, 35f, 0f, false, true)]
    public void SettingHealthFloorsAtZeroAndReportsDamageAndShieldChanges(float health, float shield, float newHealth, float newShield,
        float storedHealth, float damage, bool broke, bool regenerated)
    {
        EntityModel model = new GameObject("unit").AddComponent<EntityModel>();
        model.CurrentHealth = health;
        model.CurrentShield = shield;
        float reported = 0;
        bool brokeSeen = false;
        bool regeneratedSeen = false;
        model.OnEntityDamaged += (entity, amount, self) => reported += amount;
        model.OnShieldBroke += () => brokeSeen = true;
        model.OnShieldRegenerated += () => regeneratedSeen = true;

        // Case one: health falls 20 → -30 and shield 10 → 0. Damage is reported as 50 + 10 = 60,
        // though health is stored as 0. Case two: 13.25 + 10 = 23.25. Case three is a gain: no
        // damage, and the shield's 0 → 5 is announced as regenerated.
        model.SyncSetHealth(newHealth, newShield, false);

        // Fixed-point values are compared to three decimals.
        Assert.Equal(storedHealth, model.CurrentHealth.AsFloat(), 3);
        Assert.Equal(Math.Max(0f, newShield), model.CurrentShield.AsFloat(), 3);
        Assert.Equal(damage, reported, 3);
        Assert.Equal(broke, brokeSeen);
        Assert.Equal(regenerated, regeneratedSeen);
    }
}
