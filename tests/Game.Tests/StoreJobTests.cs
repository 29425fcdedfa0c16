/*
 * Tests of the store's purchases and of the service-status and ban gate. Each test builds a player
 * who skipped the tutorial, edits the saved record before the next start where needed, and runs
 * the host with a script of taps, frames, show, tree and scenes commands. It then reads the log
 * after a chosen tap: the GameSparks request and answer lines, the UI text fields the show
 * commands print, and scene loads. Prices and balances are checked against the currencies set
 * here, and several checks add a box's random reward read from the answer itself.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;
using static HostRun;

/// <summary>The store's jobs and the maintenance, update and ban gate, each from the main menu by taps on the host.</summary>
public class StoreJobTests
{
    /// <summary>A player who skipped the tutorial (500 soft, 50 hard currency), with the record changed as given
    /// before the next start.</summary>
    static string Player(Action<JsonObject> change = null)
    {
        return NewPlayer(SkipTutorial, change);
    }

    /// <summary>
    /// Sets both fields that hold hard currency, currency2 and the custom profile's hardCurrency,
    /// so they carry the same amount at the next start.
    /// </summary>
    static void HardCurrency(JsonObject record, int amount)
    {
        record["currency2"] = amount;
        record["custom"]["hardCurrency"] = amount;
    }

    [Fact]
    public void DailyCardsCostMoreForEachCopyBoughtThatDayAndBuyAllTakesTheRest()
    {
        // With 1000 soft currency, one copy at 10 and then the other nine (765) both fit, leaving
        // 225.
        string folder = Player(r => { r["currency1"] = 1000; r["custom"]["softCurrency"] = 1000; });
        // The popup is closed once the first purchase's feedback is gone, and the card is bought again in the same visit.
        List<string> log = RunHost(folder, "tap cardStoreContent/StoreCardHandler.OnClick\ntap PurchaseConfirmationHandler.OnConfirm False\n" +
            "frames 60\ntap PurchaseConfirmationHandler.ClosePopup\nshow cardStoreContent/StoreCardHandler\ntap cardStoreContent/StoreCardHandler.OnClick\n" +
            "tap PurchaseConfirmationHandler.OnConfirm True\nframes 20\nshow cardStoreContent/StoreCardHandler\n");

        NoException(log);
        // The confirm's argument chooses between one copy and buy-all: False buys one, so
        // bought[0] is the request with amount 1 and bought[1] its answer.
        List<string> bought = After(log, "tap PurchaseConfirmationHandler.OnConfirm False");
        Assert.StartsWith("[GameSparks] request {\"@class\":\".LogEventRequest\",\"eventKey\":\"CC_BuyStoreCards\",\"cardId\":\"ud_1_01\",\"amount\":\"1\"", bought[0]);
        // 1000 minus the first copy's base price of 10.
        Assert.Contains("\"newSCAmount\":990,\"updatedCardCollection\":{\"ud_1_01\":{\"uniqueID\":\"ud_1_01\",\"level\":1,\"owned\":1", bought[1]);
        Assert.Contains(bought, line => line.Contains("\"eventKey\":\"CC_UpdateStoreStatus\"") && line.Contains("\"cardID\":\"ud_1_01\",\"amount\":1"));
        // getCurrentPrize: 10 + 1.5 (cardPrizeIncreaseFaktor) x 10 x one bought today.
        Assert.Contains("  priceTF: \"25\"", After(log, "show cardStoreContent/StoreCardHandler"));
        Assert.Contains("  levelTF: \"Level 1\"", After(log, "show cardStoreContent/StoreCardHandler"));
        // The other nine cost what the client checks (getPrizeForRemainingCards): 25 + 40 + ... + 145.
        List<string> all = After(log, "tap PurchaseConfirmationHandler.OnConfirm True");
        // Buy-all asks for the nine copies left of the day's ten.
        Assert.Contains("\"amount\":\"9\"", all[0]);
        // 990 minus the nine prices 25 + 40 + 55 + 70 + 85 + 100 + 115 + 130 + 145 = 765 gives
        // 225, and the card is owned 10 times.
        Assert.Contains("\"newSCAmount\":225,\"updatedCardCollection\":{\"ud_1_01\":{\"uniqueID\":\"ud_1_01\",\"level\":1,\"owned\":10", all[1]);
        // Once all ten copies of the day are bought, the card shows Sold Out instead of a price.
        Assert.Contains("  priceTF: \"Sold Out\"", After(all, "show cardStoreContent/StoreCardHandler"));
        // The day's purchases are kept at the next start.
        Assert.Contains("  priceTF: \"Sold Out\"", After(RunHost(folder, "show cardStoreContent/StoreCardHandler\n"), "show cardStoreContent/StoreCardHandler"));
    }

    [Fact]
    public void ACrateIsPaidInHardCurrencyAndOpenedAfterARefusedBuyAll()
    {
        // 300 hard currency covers the crate's 150. Soft currency is left at the skipped
        // tutorial's amount, which is too little for the daily buy-all.
        List<string> log = RunHost(Player(r => HardCurrency(r, 300)), "tap cardStoreContent/StoreCardHandler.OnClick\ntap PurchaseConfirmationHandler.OnConfirm True\n" +
            "show chestStoreContent/StoreCardHandler\ntap chestStoreContent/StoreCardHandler.OnClick\ntap PurchaseConfirmationHandler.OnConfirm False\nframes 60\nscenes\n");

        NoException(log);
        Assert.Contains("  priceTF: \"150\"", After(log, "show chestStoreContent/StoreCardHandler"));
        // The ten daily cards (775) are refused on the client; the crate's confirm goes through after it.
        List<string> bought = After(log, "tap PurchaseConfirmationHandler.OnConfirm False");
        // The crate costs hard currency only: costSC is 0 and costHC is the 150 shown on it.
        Assert.Contains("\"eventKey\":\"CC_OpenLuckyBox\",\"slotType\":4,\"idBox\":\"lbi_08_1\",\"costSC\":0,\"costHC\":150", bought[0]);
        // The crate's price is spent; the box may hold hard currency of its own.
        JsonNode answer = JsonNode.Parse(bought[1].Substring("[GameSparks] answer ".Length))["scriptData"];
        // The service adds the box's own hard currency after taking the price. For example, a box
        // with hc 5 gives 300 - 150 + 5 = 155.
        Assert.Equal(300 - 150 + (int)answer["result"]["hc"], (int)answer["updatedHCAmount"]);
        // The final scenes command lists the box scene as an exact line.
        Assert.Contains("scene 3 'LuckyBoxScene'", bought);
    }

    [Fact]
    public void ASoftCurrencyBundleIsBoughtWithHardCurrencyAfterABoxOffer()
    {
        // 300 hard currency pays for the box offer and then the 60 for the soft currency bundle.
        string folder = Player(r => HardCurrency(r, 300));
        List<string> log = RunHost(folder, "tap FirstTimeBuyerPackHandler.OnClick\ntap PurchaseConfirmationHandler.OnConfirm False\nframes 100\n" +
            "tap softCurrencyStoreContent/StoreCardHandler.OnClick\ntap PurchaseConfirmationHandler.OnConfirm False\nframes 60\nscenes\ntree HeaderHandler\n");

        NoException(log);
        // The box offer's box is opened (with its own currency); its reward row is no card of the collection.
        Assert.Contains(log, line => line.Contains("\"eventKey\":\"CC_OpenLuckyBox\",\"slotType\":2,\"idBox\":\"lb_1\""));
        // The box answer's sc and updatedHCAmount are kept, because the bundle's balances below
        // are computed from them.
        JsonNode box = JsonNode.Parse(log.First(line => line.Contains("\"boxID\":\"lb_1\"")).Substring("[GameSparks] answer ".Length))["scriptData"];
        // The service's saved state holds no entry for the box's reward row.
        Assert.DoesNotContain("rw_lb_1", File.ReadAllText(Path.Combine(folder, "GameSparksStandIn.json")));
        // The search narrows twice: first to the bundle's tap, then to the confirm after it. The
        // box offer's earlier confirm has the same text and would match first.
        List<string> bought = After(After(log, "tap softCurrencyStoreContent/StoreCardHandler.OnClick"), "tap PurchaseConfirmationHandler.OnConfirm False");
        Assert.Equal("[GameSparks] request {\"@class\":\".LogEventRequest\",\"eventKey\":\"CC_PurchaseSCBundle\",\"bundleID\":\"sc_pack_1\"}", bought[0]);
        Assert.Contains("{\"result\":{\"success\":true,\"amount\":1000,\"priceHC\":60}}", bought[1]);
        // currency1 is 500 + the bundle's 1000 + the box's sc. currency2 is the box's updated hard
        // currency minus the bundle's 60. For example, an updatedHCAmount of 250 leaves 190.
        Assert.Contains(bought, line => line.StartsWith("[GameSparks] answer {\"userId\"") &&
            line.Contains("\"currency1\":" + (1500 + (int)box["result"]["sc"]) + ",\"currency2\":" + ((int)box["updatedHCAmount"] - 60)));
        // The header counts each currency on its own display.
        Assert.Equal(new[] { "      textField: " + (1500 + (int)box["result"]["sc"]), "      textField: " + ((int)box["updatedHCAmount"] - 60) },
            After(log, "tree HeaderHandler").Where(line => line.StartsWith("      textField")));
        // The box offer's box scene is still listed after the bundle purchase.
        Assert.Contains("scene 3 'LuckyBoxScene'", bought);
    }

    [Fact]
    public void ASpecialCardOfferIsBoughtOnceAndLeavesTheStore()
    {
        // An unchanged player: 50 hard currency covers the offer's 20.
        List<string> log = RunHost(Player(), "show cardOffersContent/StoreCardHandler\ntap cardOffersContent/StoreCardHandler.OnClick\n" +
            "tap PurchaseConfirmationHandler.OnConfirm False\nframes 60\nshow cardOffersContent/StoreCardHandler\n");

        NoException(log);
        List<string> offer = After(log, "show cardOffersContent/StoreCardHandler");
        Assert.Contains("  priceTF: \"20\"", offer);
        Assert.Contains("  amountTF: \"x3\"", offer);
        List<string> bought = After(log, "tap PurchaseConfirmationHandler.OnConfirm False");
        // so_2 is the offer the show command printed above.
        Assert.Equal("[GameSparks] request {\"@class\":\".LogEventRequest\",\"eventKey\":\"CC_BuySpecialOffer\",\"specialOfferId\":\"so_2\"}", bought[0]);
        // 50 - 20 leaves 30, and the offer's three copies are added to the collection.
        Assert.Contains("\"updatedHCAmount\":30,\"updatedCollectionEntry\":{\"uniqueID\":\"ud_1_02\",\"level\":1,\"owned\":3", bought[1]);
        Assert.Contains(bought, line => line.Contains("{\"boughtSpecialOffers\":[\"so_2\"]}"));
        Assert.Contains("[Engine] Loading scene 3 'LuckyBoxScene' (Additive)", bought);
        // The store shows it no more.
        Assert.Equal("show: no cardOffersContent/StoreCardHandler", log.Last(line => line.StartsWith("show")));
    }

    [Fact]
    public void ARealMoneyBundleStaysUnpaidAndNothingIsSentOrGiven()
    {
        // The show after the tap checks that the bundle still offers its x80 worth.
        List<string> log = RunHost(Player(), "tap IAPStoreContent/StoreCardHandler.OnClick\nframes 20\nshow IAPStoreContent/StoreCardHandler\nscenes\n");

        NoException(log);
        List<string> after = After(log, "tap IAPStoreContent/StoreCardHandler.OnClick");
        // The service-status poll runs on its own, so it is the only request allowed after the
        // tap.
        Assert.DoesNotContain(after, line => line.StartsWith("[GameSparks] request") && !line.Contains("CC_GetServiceStatus"));
        Assert.Contains("  secondaryWorthTF: \"x80\"", after);
        Assert.DoesNotContain(after, line => line.Contains("LuckyBoxScene"));
    }

    [Fact]
    public void PurchasesThePlayerCannotAffordAreRefusedOnTheClient()
    {
        // 500 soft and 50 hard currency: all ten daily cards cost 775, the bundle 60, the platinum crate 150, the box offer 60.
        List<string> log = RunHost(Player(), "tap cardStoreContent/StoreCardHandler.OnClick\ntap PurchaseConfirmationHandler.OnConfirm True\n" +
            "show PopupMessageHandler\ntap softCurrencyStoreContent/StoreCardHandler.OnClick\ntap PurchaseConfirmationHandler.OnConfirm False\n" +
            "tap chestStoreContent/StoreCardHandler.OnClick\ntap PurchaseConfirmationHandler.OnConfirm False\n" +
            "tap FirstTimeBuyerPackHandler.OnClick\ntap PurchaseConfirmationHandler.OnConfirm False\nframes 5\n");

        NoException(log);
        // All four purchases come after this tap, so one check covers each of them.
        List<string> after = After(log, "tap cardStoreContent/StoreCardHandler.OnClick");
        // No purchase request follows: every one of the four stops before the service is asked.
        Assert.DoesNotContain(after, line => line.StartsWith("[GameSparks] request") && !line.Contains("CC_GetServiceStatus"));
        // The not-enough-currency popup is up.
        Assert.Contains("show PopupMessageHandler", log);
    }

    /// <summary>
    /// Both cases report the same higher version. The active flag alone decides between the
    /// maintenance popup (false) and the update popup (true).
    /// </summary>
    [Theory]
    [InlineData(false, "  headerTF: \"Maintenance\"")]
    [InlineData(true, "  headerTF: \"Update available\"")]
    public void ANewerServerVersionGatesTheMenuWithMaintenanceOrUpdate(bool active, string popup)
    {
        // The service's answer to CC_GetServiceStatus is replaced in the record, so every status
        // poll returns it.
        string folder = Player(r => r["answers"]["CC_GetServiceStatus"] = new JsonObject { ["result"] = new JsonObject { ["active"] = active, ["version"] = "9.9.9" } });
        // The 2000 frames give the checker time to poll again before the second show.
        List<string> log = RunHost(folder, "show PopupMessageHandler\nframes 2000\nshow PopupMessageHandler\n");

        Assert.Contains(popup, After(log, "show PopupMessageHandler"));
        // The service checker keeps asking, and raises the popup again.
        List<string> later = After(log, "show PopupMessageHandler").SkipWhile(line => line.StartsWith("  ")).ToList();
        Assert.Contains("[GameSparks] request {\"@class\":\".LogEventRequest\",\"eventKey\":\"CC_GetServiceStatus\"}", later);
        Assert.Contains(popup, After(later, "show PopupMessageHandler"));
    }

    [Fact]
    public void ABannedPlayerIsToldUntilWhenAndTheGameQuits()
    {
        string folder = Player(r =>
        {
            // A ban date in the future keeps the ban in force at this start.
            r["custom"]["banUntil"] = "2099-01-01 00:00:00";
            r["custom"]["username"] = "Tester";
            r["completedConditionalTutorials"] = new JsonArray("ct_001", "ct_002", "ct_003", "ct_005", "ct_006", "ct_007", "ct_008");
        });
        // Tapping the popup with True confirms it.
        List<string> log = RunHost(folder, "show PopupMessageHandler\ntap PopupMessageHandler.OnClick True\nframes 10\nscenes\n");

        List<string> popup = After(log, "show PopupMessageHandler");
        Assert.Contains("  headerTF: \"Warning\"", popup);
        // The body names the ban's end, so it must contain the year set above.
        Assert.Contains(popup, line => line.StartsWith("  bodyTF: \"Your account is banned until") && line.Contains("2099"));
        // Confirming quits the game: the host reads no further input.
        Assert.DoesNotContain("scene 2 'IntroScene' (active)", After(log, "tap PopupMessageHandler.OnClick True"));
    }
}
