using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json;
using Xunit;
using static HostRun;

/// <summary>The deck, card-upgrade and lucky-box jobs, each run from the start by taps on the host, and the client-side
/// rules they rest on.</summary>
public class DeckJobTests
{
    /// <summary>A new player skips the tutorial, enters a name, follows the clan tutorials and is back on the fight screen.</summary>
    static readonly string ToMenu = SkipTutorial + "type input Bob1\ntap EnterNamePopup.OnEditComplete\ntap EnterNamePopup.SetPlayerName\nframes 40\n" +
        "tap UIManager.OnButtonPressed 1\nframes 60\ntap UIManager.OnButtonPressed 1\ntap UIManager.OnButtonPressed 0\nframes 60\n";

    /// <summary>Opens the free box and taps through it back to the menu: the gems, up to four kinds of card, the overview.</summary>
    static readonly string FreeBox = "tap LootCrateDisplayHandler.OnFreeChestClick\nframes 5\n" +
        string.Concat(Enumerable.Repeat("tap LuckyBoxLootDisplayHandler.OnClick\nframes 40\n", 7));

    /// <summary>The deck screen, then the card the scroller lists (the one card not in the hand).</summary>
    const string ScrollerCard = "tap UIManager.OnButtonPressed -1\nframes 30\ntap CardHandler.OnClick\n";

    /// <summary>The stand-in service's record of the player: the profile the client uploaded, under "custom".</summary>
    static JsonElement Record(string dataFolder)
    {
        return JsonDocument.Parse(File.ReadAllText(Path.Combine(dataFolder, "GameSparksStandIn.json"))).RootElement;
    }

    static JsonElement Prefs(string dataFolder)
    {
        return JsonDocument.Parse(File.ReadAllText(Path.Combine(dataFolder, "PlayerPrefs.json"))).RootElement;
    }

    /// <summary>The answer to the request line that holds the text: the service answers requests in the order sent.</summary>
    static string AnswerTo(List<string> log, string request)
    {
        List<string> requests = log.Where(line => line.StartsWith("[GameSparks] request")).ToList();
        int sent = requests.FindIndex(line => line.Contains(request));
        Assert.True(sent >= 0, "request sent: " + request);
        return log.Where(line => line.StartsWith("[GameSparks] answer")).ElementAt(sent);
    }

    [Fact]
    public void TheDeckScreenSavesTheSkinTheSwappedCardTheCommanderTheChosenHandAndTheMapBan()
    {
        string device = NewDevice();
        List<string> log = RunHost(device, ToMenu + "tap DraftModeHandler.SelectMap 0\n" + ScrollerCard +
            "tap CardInfoPopupHandler.OnButtonPressed toggleSkin\ntap CardInfoPopupHandler.OnButtonPressed close\nframes 20\n" +
            "tap currentPlayerHand6/CardHandler.OnClick\nshow CardInfoPopupHandler\n" +
            "tap CardHandler.OnClick\ntap CardInfoPopupHandler.OnButtonPressed select\ntap CardHandler.OnClick\nframes 20\n" +
            "tap CommanderCardHandler.OnClick\ntap CommanderInfoPopupHandler.OnButtonPressed select\ntap CommanderCardHandler.OnClick\nframes 20\n" +
            "tap DeckScreenHandler.OpenSelectHandPopup\ntap HandSelectPopupHandler.CreateNewHand 1\ntap HandSelectPopupHandler.OnSelectClicked\nframes 20\n" +
            "tap DeckScreenHandler.OpenSelectHandPopup\ntap HandSelectPopupHandler.OnSelectClicked\ntap handDisplay/CommanderCardHandler.OnClick\nshow CommanderInfoPopupHandler\n");

        Assert.DoesNotContain(log, line => line.Contains("Exception"));
        Assert.Contains(log, line => line.Contains("\"eventKey\":\"CC_UpdateSkinIndex\",\"cardID\":\"ud_1_07\",\"skinIndex\":\"1\""));
        Assert.Contains("UpdateSkinIndex - True", log);
        JsonElement profile = Record(device).GetProperty("custom");
        Assert.Equal(1, profile.GetProperty("cardCollection").GetProperty("ud_1_07").GetProperty("skinIndex").GetInt32());
        // The new hand copies the first, which holds the swapped-in card and the new commander.
        JsonElement[] hands = profile.GetProperty("hands").EnumerateArray().ToArray();
        Assert.Equal(1, profile.GetProperty("currentHand").GetInt32());
        Assert.Equal(2, hands.Length);
        Assert.All(hands, hand => Assert.Equal("gen_02", hand.GetProperty("generalID").GetString()));
        Assert.Contains("ud_1_07", hands[0].GetProperty("unitIDs").EnumerateArray().Select(id => id.GetString()));
        Assert.Equal(1, Prefs(device).GetProperty("bannedMap").GetInt32());
        Assert.Equal(1, Prefs(device).GetProperty("activeDeckIndex").GetInt32());
        // The popup shows the hands on its own display: the deck's hand still takes taps after it closes.
        Assert.Contains("show CommanderInfoPopupHandler", log);
        // A tap on a blank hand slot with no card selected does nothing: no fault, no card popup.
        Assert.Equal("show CardInfoPopupHandler (hidden)", After(log, "tap currentPlayerHand6/CardHandler.OnClick")[0]);
    }

    [Fact]
    public void AnUpgradeWithoutTheCardsIsRefusedAndWithThemItCostsTheMatrixRow()
    {
        string device = NewPlayer(ToMenu);
        List<string> log = RunHost(device, ScrollerCard + "tap CardInfoPopupHandler.OnButtonPressed upgrade\nframes 5\n");
        EditRecord(device, r => r["custom"]["cardCollection"]["ud_1_07"]["owned"] = 4);
        log.AddRange(RunHost(device, ScrollerCard + "tap CardInfoPopupHandler.OnButtonPressed upgrade\nframes 20\n"));

        Assert.DoesNotContain(log, line => line.Contains("Exception"));
        // The player owns none of the four cards the next level takes: the code's own error path runs.
        Assert.Contains(log, line => line.Contains("There was an error when upgrading card with id: ud_1_07"));
        // With four of the card the level-1 card costs the matrix's second common row.
        int second = log.FindLastIndex(line => line.Contains("\"eventKey\":\"CC_UpgradeCardSimple\""));
        Assert.Contains("\"updatedCardCollectionEntry\":{\"uniqueID\":\"ud_1_07\",\"level\":2,\"owned\":0", log[second + 1]);
        Assert.Contains("\"newXPAmount\":5,\"newSCAmount\":480", log[second + 1]);
        Assert.Equal(480, Record(device).GetProperty("currency1").GetInt32());
        // The next upgrade brings the player to level 2: the level-up popup shows that row of the player level table.
        EditRecord(device, r => { r["custom"]["cardCollection"]["ud_1_07"]["owned"] = 10; r["custom"]["xp"] = 15; });
        log = RunHost(device, ScrollerCard + "tap CardInfoPopupHandler.OnButtonPressed upgrade\nframes 20\ntree PlayerLevelUpPopupHandler\n");
        List<string> levelUp = After(log, "tree PlayerLevelUpPopupHandler");
        Assert.Equal("    levelTF: 2", levelUp[1]);
        Assert.Contains("    lootChestsPerDayTF: 4", levelUp);
    }

    /// <summary>The contents of the box an answer opened; they hold what its luckyBoxData row gives.</summary>
    static JsonElement Contents(string answer, string name, int scMin, int scMax, int cards, int rares)
    {
        JsonElement result = JsonDocument.Parse(answer.Substring("[GameSparks] answer ".Length)).RootElement.GetProperty("scriptData").GetProperty("result");
        Assert.Equal(name, result.GetProperty("name").GetString());
        Assert.InRange(result.GetProperty("sc").GetInt32(), scMin, scMax);
        Assert.InRange(result.GetProperty("hc").GetInt32(), 0, 2);
        JsonElement[] drops = result.GetProperty("cardDrops").EnumerateObject().SelectMany(group => group.Value.EnumerateArray()).ToArray();
        Assert.Equal(cards, drops.Sum(drop => drop.GetProperty("amount").GetInt32()));
        int rare = result.GetProperty("cardDrops").TryGetProperty("rare", out JsonElement group) ? group.EnumerateArray().Sum(drop => drop.GetProperty("amount").GetInt32()) : 0;
        Assert.True(rare >= rares, "rare cards: " + rare);
        return result;
    }

    [Fact]
    public void TheFreeBoxOpensOnTopTheSlotBoxUnlocksAndIsRushedAndTheLootTimerIsReset()
    {
        string device = NewPlayer(ToMenu);
        List<string> log = RunHost(device, FreeBox +
            "tap LootBoxUnlockDisplay.OnClick\ntap LootBoxInfoAndUnlockPopupHandler.OnButtonPressed\nframes 20\n" +
            "tap LootBoxUnlockDisplay.OnClick\nframes 2\ntap LootBoxInfoAndUnlockPopupHandler.OnButtonPressed\nframes 20\n" +
            "tap RefillLootBoxesPopupHandler.OnClick\nframes 20\n");

        Assert.DoesNotContain(log, line => line.Contains("Exception"));
        // The free box's row: 20 to 40 soft currency, four common cards; the gold box's: 120 to 240, six, one of them rare.
        JsonElement free = Contents(AnswerTo(log, "\"slotType\":1,\"idBox\":\"lbi_01_1\""), "lb_1", 20, 40, 4, 0);
        Assert.Contains("[Engine] Loading scene 3 'LuckyBoxScene' (Additive)", log);
        Assert.Contains("\"bUnlockStarted\":true", AnswerTo(log, "\"eventKey\":\"CC_StartUnlockingLuckyBox\",\"boxSlot\":\"0\""));
        // Six hours left on the gold box: GetSkipHCCosts puts it at 39 credits.
        string rush = AnswerTo(log, "\"slotType\":2,\"idBox\":\"lbi_06_1\",\"costSC\":0,\"costHC\":39");
        int gems = 50 + free.GetProperty("hc").GetInt32() - 39 + Contents(rush, "gold_box", 120, 240, 6, 1).GetProperty("hc").GetInt32();
        Assert.Contains("\"updatedHCAmount\":" + gems, rush);
        Assert.Contains("\"updatedHCAmount\":" + (gems - 10), AnswerTo(log, "\"eventKey\":\"CC_ResetLootTimer\",\"costHC\":\"10\""));
        JsonElement record = Record(device);
        Assert.Equal(JsonValueKind.Null, record.GetProperty("custom").GetProperty("luckyBoxInventory")[0].ValueKind);
        Assert.Equal(10, record.GetProperty("custom").GetProperty("cardCollection").EnumerateObject().Sum(card => card.Value.GetProperty("owned").GetInt32()));
    }

    [Fact]
    public void TheTwoFreeBoxesRunOutAndTheNextComesAfterTheRefillTime()
    {
        List<string> log = RunHost(NewDevice(), ToMenu + FreeBox + FreeBox + "show LootCrateDisplayHandler\n" +
            "tap LootCrateDisplayHandler.OnFreeChestClick\nframes 20\n");

        Assert.Equal(2, log.Count(line => line.StartsWith("[GameSparks] answer {\"scriptData\":{\"result\":{\"name\":\"lb_1\"")));
        // Both are back eight hours on: the next comes in four (freeBoxRefillSpeed, 240 minutes).
        Assert.Equal("takes no taps", Shown(log, "show LootCrateDisplayHandler", "freeChestButton"));
        Assert.StartsWith("\"3:59:", Shown(log, "show LootCrateDisplayHandler", "freeChestTimeRemainingTF"));
        // A third is refused at the service.
        Assert.Contains("[GameSparks] answer {\"error\":{\"freeBox\":\"NONE_LEFT\"},\"@class\":\".LogEventResponse\"}", log);
    }

    [Fact]
    public void ARushTheServiceRefusesLeavesTheBoxInItsSlot()
    {
        // The client shows the account's 50 credits (a profile balance of 0 reads as unset); the service holds 0.
        string device = NewPlayer(ToMenu, r => r["custom"]["hardCurrency"] = 0);
        List<string> log = RunHost(device, "tap LootBoxUnlockDisplay.OnClick\ntap LootBoxInfoAndUnlockPopupHandler.OnButtonPressed\nframes 20\n" +
            "tap LootBoxUnlockDisplay.OnClick\nframes 2\ntap LootBoxInfoAndUnlockPopupHandler.OnButtonPressed\nframes 20\n" +
            ScrollerCard + "tap CardInfoPopupHandler.OnButtonPressed select\ntap CardHandler.OnClick\nframes 20\n");

        Assert.Contains("[GameSparks] answer {\"error\":{\"currency\":\"NOT_ENOUGH\"},\"@class\":\".LogEventResponse\"}", log);
        Assert.Single(log, line => line == "Error: boxInfo was null");
        // The next profile save (the hand with the swapped card) keeps the box.
        Assert.Contains(log, line => line.Contains("\"eventKey\":\"CC_UpdateUserDataV3\""));
        Assert.Equal("lbi_06_1", Record(device).GetProperty("custom").GetProperty("luckyBoxInventory")[0].GetProperty("luckyBoxID").GetString());
    }

    [Fact]
    public void ASecondBoxOpenedWithinASecondIsRefusedAndReported()
    {
        List<string> log = RunHost(NewDevice(), ToMenu +
            "tap LootBoxUnlockDisplay.OnClick\ntap LootBoxInfoAndUnlockPopupHandler.OnButtonPressed\nframes 20\n" +
            "tap LootCrateDisplayHandler.OnFreeChestClick\ntap LootBoxUnlockDisplay.OnClick\ntap LootBoxInfoAndUnlockPopupHandler.OnButtonPressed\nframes 5\n");

        Assert.Single(log, line => line.Contains("\"eventKey\":\"CC_OpenLuckyBox\""));
        Assert.Contains("Error: [SSLog] OpenLuckyBox has failed.", log);
        Assert.Contains(log, line => line.Contains("\"eventKey\":\"CC_AbusingCounter\",\"reason\":\"OpenLuckyBox\""));
    }

    [Fact]
    public void ADeckIndexPastTheHandsFallsBackToTheFirstHand()
    {
        string device = NewDevice();
        RunHost(device, ToMenu);
        string prefs = File.ReadAllText(Path.Combine(device, "PlayerPrefs.json")).Replace("\"activeDeckIndex\":0", "\"activeDeckIndex\":5");
        File.WriteAllText(Path.Combine(device, "PlayerPrefs.json"), prefs);

        List<string> log = RunHost(device, "frames 40\n");

        Assert.DoesNotContain(log, line => line.Contains("Exception"));
        Assert.Equal(0, Prefs(device).GetProperty("activeDeckIndex").GetInt32());
    }

    [Theory]
    [InlineData(-5, 1)]
    [InlineData(60, 1)]
    [InlineData(61, 10)]
    [InlineData(3600, 10)]
    [InlineData(21600, 39)]
    [InlineData(28800, 50)]
    public void TheRushCostIsTheBorderCostUpToTheSecondBorderThenInterpolated(int secondsLeft, int cost)
    {
        BackendManager backend = (BackendManager)RuntimeHelpers.GetUninitializedObject(typeof(BackendManager));

        Assert.Equal(cost, backend.GetSkipHCCosts(secondsLeft, new[] { 60, 3600, 28800 }, new[] { 1, 10, 50 }));
    }
}
