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
    const string ToMenu = SkipTutorial + "type input Bob1\ntap EnterNamePopup.OnEditComplete\ntap EnterNamePopup.SetPlayerName\nframes 40\n" +
        "tap UIManager.OnButtonPressed 1\nframes 60\ntap UIManager.OnButtonPressed 1\ntap UIManager.OnButtonPressed 0\nframes 60\n";

    /// <summary>Opens the free box and taps through its cards back to the menu.</summary>
    const string FreeBox = "tap LootCrateDisplayHandler.OnFreeChestClick\nframes 5\n" +
        "tap LuckyBoxLootDisplayHandler.OnClick\nframes 40\ntap LuckyBoxLootDisplayHandler.OnClick\nframes 40\n" +
        "tap LuckyBoxLootDisplayHandler.OnClick\nframes 40\ntap LuckyBoxLootDisplayHandler.OnClick\nframes 40\n" +
        "tap LuckyBoxLootDisplayHandler.OnClick\nframes 40\n";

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
    }

    [Fact]
    public void AnUpgradeWithoutTheCardsIsRefusedAndAfterABoxItCostsTheMatrixRow()
    {
        string device = NewDevice();
        List<string> log = RunHost(device, ToMenu + ScrollerCard + "tap CardInfoPopupHandler.OnButtonPressed upgrade\nframes 5\n" +
            "tap CardInfoPopupHandler.OnButtonPressed close\ntap UIManager.OnButtonPressed 0\nframes 30\n" + FreeBox + ScrollerCard +
            "tap CardInfoPopupHandler.OnButtonPressed upgrade\nframes 20\n");

        Assert.DoesNotContain(log, line => line.Contains("Exception"));
        // The player owns none of the four cards the next level takes: the code's own error path runs.
        Assert.Contains(log, line => line.Contains("There was an error when upgrading card with id: ud_1_07"));
        // After the box (four of the card, 30 soft currency) the level-1 card costs the matrix's second common row.
        int second = log.FindLastIndex(line => line.Contains("\"eventKey\":\"CC_UpgradeCardSimple\""));
        Assert.Contains("\"updatedCardCollectionEntry\":{\"uniqueID\":\"ud_1_07\",\"level\":2,\"owned\":0", log[second + 1]);
        Assert.Contains("\"newXPAmount\":5,\"newSCAmount\":510", log[second + 1]);
        Assert.Equal(510, Record(device).GetProperty("currency1").GetInt32());
    }

    [Fact]
    public void TheFreeBoxOpensOnTopTheSlotBoxUnlocksAndIsRushedAndTheLootTimerIsReset()
    {
        string device = NewDevice();
        List<string> log = RunHost(device, ToMenu + FreeBox +
            "tap LootBoxUnlockDisplay.OnClick\ntap LootBoxInfoAndUnlockPopupHandler.OnButtonPressed\nframes 20\n" +
            "tap LootBoxUnlockDisplay.OnClick\nframes 2\ntap LootBoxInfoAndUnlockPopupHandler.OnButtonPressed\nframes 20\n" +
            "tap RefillLootBoxesPopupHandler.OnClick\nframes 20\n");

        Assert.DoesNotContain(log, line => line.Contains("Exception"));
        Assert.Contains("\"cardDrops\":{\"common\":[{\"id\":\"ud_1_07\",\"amount\":4}", AnswerTo(log, "\"slotType\":1,\"idBox\":\"lbi_01_1\""));
        Assert.Contains("[Engine] Loading scene 3 'LuckyBoxScene' (Additive)", log);
        Assert.Contains("\"bUnlockStarted\":true", AnswerTo(log, "\"eventKey\":\"CC_StartUnlockingLuckyBox\",\"boxSlot\":\"0\""));
        // Six hours left on the gold box: GetSkipHCCosts puts it at 39 credits.
        Assert.Contains("\"updatedHCAmount\":13", AnswerTo(log, "\"slotType\":2,\"idBox\":\"lbi_06_1\",\"costSC\":0,\"costHC\":39"));
        Assert.Contains("\"updatedHCAmount\":3", AnswerTo(log, "\"eventKey\":\"CC_ResetLootTimer\",\"costHC\":\"10\""));
        JsonElement record = Record(device);
        Assert.Equal(JsonValueKind.Null, record.GetProperty("custom").GetProperty("luckyBoxInventory")[0].ValueKind);
        Assert.Equal(8, record.GetProperty("custom").GetProperty("cardCollection").GetProperty("ud_1_07").GetProperty("owned").GetInt32());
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
