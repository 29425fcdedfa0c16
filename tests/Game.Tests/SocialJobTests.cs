using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;
using static HostRun;

// The social jobs from the menu (the clan city), and the ladder's prize ranges they rest on.
public class SocialJobTests
{
    /// <summary>
    /// A player named Alice with 1000 soft currency and 4000 gems, who skipped the tutorial (its box waits in the first slot) and
    /// is a co-leader of a clan (as the server's record holds it): the clan with its 1500 gold and three plots (an
    /// empty one, a locked one and a full level 1 gold farm), its store and its barracks.
    /// </summary>
    static string ClanMember()
    {
        return NewPlayer(SkipTutorial, record =>
        {
            string me = (string)record["playerId"];
            record["custom"]["username"] = "Alice";
            record["currency1"] = 1000;
            record["custom"]["softCurrency"] = 1000;
            record["currency2"] = 4000;
            record["custom"]["hardCurrency"] = 4000;
            record["custom"]["clanID"] = "cl_home";
            record["clan"] = JsonNode.Parse("{\"clanID\":\"cl_home\",\"clanName\":\"Home Guard\",\"ownerID\":\"p_lead\",\"emblemID\":1,\"maxPlayerCount\":50," +
                "\"clanXP\":100,\"clanAbilities\":1,\"clanCurrency\":1500,\"clanStoreOpenTime\":\"2020-01-01T00:00:00\"," +
                "\"clanRoles\":{\"idList\":[[\"p_lead\"],[\"" + me + "\"],[],[]]},\"members\":[\"p_lead\",\"" + me + "\"],\"news\":[]," +
                "\"buildingPlots\":[{\"farmID\":\"farm_1\",\"farmType\":1,\"level\":0},{\"farmID\":\"farm_2\",\"farmType\":0,\"level\":0}," +
                "{\"farmID\":\"farm_3\",\"farmType\":3,\"level\":1,\"myHarvestTimer\":\"2020-01-01T00:00:00\"}]}");
            JsonObject clanInfo = record["clan"].DeepClone().AsObject();
            clanInfo.Remove("members");
            clanInfo.Remove("news");
            record["answers"]["CC_GetClanInfo"] = new JsonObject { ["result"] = clanInfo };
            record["clanStore"] = JsonNode.Parse("{\"storeID\":\"st_1\",\"bundleID\":1,\"resetTimer\":\"2030-01-01T00:00:00\",\"itemStatus\":{}}");
            record["clanBarracks"] = JsonNode.Parse("{\"cardCollection\":{\"ud_1_01\":{\"uniqueID\":\"ud_1_01\",\"level\":1},\"ud_1_02\":{\"uniqueID\":\"ud_1_02\",\"level\":1}," +
                "\"ud_1_03\":{\"uniqueID\":\"ud_1_03\",\"level\":1},\"ud_1_04\":{\"uniqueID\":\"ud_1_04\",\"level\":1},\"ud_1_05\":{\"uniqueID\":\"ud_1_05\",\"level\":1}}," +
                "\"hand\":{\"generalID\":\"gen_01\",\"specialUnitID\":\"ud_1_06\",\"unitIDs\":[\"ud_1_01\",\"ud_1_02\",\"ud_1_03\",\"ud_1_04\"]}}");
        });
    }

    /// <summary>A named player in the menu; the change, if any, is made to the server's record before the next run.</summary>
    static string NamedPlayer(System.Action<JsonObject> change = null)
    {
        return NewPlayer(SkipTutorial + NameAndClanHints, change);
    }

    /// <summary>The lines from the given one on; none is an exception or a tap the host couldn't make.</summary>
    static List<string> From(List<string> log, string first)
    {
        List<string> lines = log.Skip(log.IndexOf(first)).ToList();
        Assert.Equal(first, lines.FirstOrDefault());
        Assert.DoesNotContain(lines, line => line.Contains("Exception") || line.StartsWith("tap: ") || line.StartsWith("show: "));
        return lines;
    }

    static bool Sent(string line, string eventKey)
    {
        return line.StartsWith("[GameSparks] request") && line.Contains("\"eventKey\":\"" + eventKey + "\"");
    }

    [Fact]
    public void TheClanCityHarvestsChangesAFarmAndTakesADonationByTheClanTables()
    {
        // The clan member starts on the fight screen behind the hint to unlock the box; the clan button then opens the city.
        string folder = ClanMember();
        List<string> jobs = From(RunHost(folder, "tap LootBoxUnlockDisplay.OnClick\ntap LootBoxInfoAndUnlockPopupHandler.OnButtonPressed\nframes 20\n" +
            "tap UIManager.OnButtonPressed 1\nframes 20\ntap BuildingPlotUIButtonHandler.OnCollectClicked\nframes 5\n" +
            "tap BuildingPlotUIButtonHandler.OnClick\ntap BuildingInfoPopupHandler.ChangeButtonPressed\nframes 2\ntap FarmTypeButton.OnClick\nframes 5\n" +
            "tree ClanCityInfoDisplayHandler\ntap ClanCityUIHandler.OnButtonPress donateSC\ntap ClanCurrencyDonationButton.OnClick\n" +
            "tap PurchaseConfirmationHandler.OnConfirm false\nframes 5\ntap plot1/BuildingPlotUIButtonHandler.OnClick\nframes 2\ntap FarmTypeButton.OnClick\nframes 5\n" +
            "tap plot1/BuildingPlotUIButtonHandler.OnClick\nframes 2\ntap BuildingInfoPopupHandler.SkipUpgradeTimeClicked 2\nframes 5\nshow plot1/BuildingPlotUIButtonHandler\n" +
            "tap plot1/BuildingPlotUIButtonHandler.OnClick\nframes 2\nshow BuildingInfoPopupHandler\n"),
            "tap LootBoxUnlockDisplay.OnClick");

        Assert.Contains(jobs, line => Sent(line, "CC_UpdateConditionalTutorial") && line.Contains("\"tutorialID\":\"ct_002\""));
        Assert.Contains("[Engine] Loading scene 8 'ClanCityScene' (Additive)", jobs);
        // The full gold farm (plot 3) yields its row's 100 and 10 clan XP, and fills again in 10 hours.
        Assert.Contains(jobs, line => Sent(line, "CC_HarvestClanFarm") && line.Contains("\"farmID\":\"farm_3\""));
        Assert.Contains(jobs, line => line.Contains("\"profileData\":{\"softCurrency\":1100}"));
        // It changes to a chest farm (the last type button) for the chest row's 1000 clan gold, building for an hour.
        Assert.Contains(jobs, line => Sent(line, "CC_UnlockClanFarm") && line.Contains("\"plotIndex\":\"2\",\"farmType\":\"4\",\"isChangingType\":\"1\""));
        Assert.Contains("    clanCurrencyTF: 500", After(jobs, "tree ClanCityInfoDisplayHandler"));
        // The last donation gives the clan 1000 gold and 100 XP, and the player its reward's box.
        Assert.Contains(jobs, line => Sent(line, "CC_DonateClanCurrency") && line.Contains("\"donationID\":\"cd_4\""));
        Assert.Contains(jobs, line => line.Contains("\"profileData\":{\"softCurrency\":100}"));
        Assert.Contains("[Engine] Loading scene 3 'LuckyBoxScene' (Additive)", jobs);
        // The empty plot 1 takes its own tap: a farm is built there for another 1000 gold; its rest is rushed (the
        // player has the gems) and the plot and its popup show level 1 at once.
        Assert.Contains(After(jobs, "tap plot1/BuildingPlotUIButtonHandler.OnClick"), line => Sent(line, "CC_UnlockClanFarm") && line.Contains("\"plotIndex\":\"0\""));
        Assert.Contains(jobs, line => Sent(line, "CC_RushClanFarm") && line.Contains("\"farmID\":\"farm_1\",\"rushType\":\"3\""));
        Assert.Equal("\"Level : 1\"", Shown(jobs, "show plot1/BuildingPlotUIButtonHandler", "levelTF"));
        Assert.Equal("\"Level 1\"", Shown(jobs, "show BuildingInfoPopupHandler", "buildingLevelTF"));
        JsonNode clan = JsonNode.Parse(File.ReadAllText(Path.Combine(folder, "GameSparksStandIn.json")))["clan"];
        Assert.Equal((500, 210), ((int)clan["clanCurrency"], (int)clan["clanXP"]));
        JsonNode farm = clan["buildingPlots"][2];
        Assert.Equal(4, (int)farm["farmType"]);
        Assert.InRange((System.DateTime.Parse((string)farm["myHarvestTimer"]) - System.DateTime.Now).TotalHours, 9.9, 10);
        Assert.InRange((System.DateTime.Parse((string)farm["upgradeTimer"]) - System.DateTime.Now).TotalHours, 0.9, 1);
        // The built farm starts filling as it is finished: it is full in its row's 10 hours.
        Assert.InRange((System.DateTime.Parse((string)clan["buildingPlots"][0]["myHarvestTimer"]) - System.DateTime.Now).TotalHours, 9.9, 10);
    }

    [Fact]
    public void TheLadderRanksThePlayerAndShowsTheSeasonPrizes()
    {
        List<string> jobs = From(RunHost(NamedPlayer(), "tap FightScreenHandler.OnButtonPressed ladder\nframes 10\ntree LadderPopupHandler\n"),
            "tap FightScreenHandler.OnButtonPressed ladder");

        Assert.Contains(jobs, line => Sent(line, "CC_GetSeasonInfo") && line.Contains("\"seasonType\":\"player\""));
        Assert.Contains(jobs, line => Sent(line, "CC_GetTrophiesLeaderboard") && line.Contains("\"isSocial\":\"0\""));
        // The player ranks first; the season config's prizes cover positions 1 and 2-10.
        List<string> tree = jobs.SkipWhile(line => line != "tree LadderPopupHandler").ToList();
        int me = tree.IndexOf("        usernameTF: Bob1");
        Assert.True(me > 0);
        Assert.Equal("        positionTF: 1", tree[me - 1]);
        Assert.Contains("      positionTF: 2 - 10", tree);
    }

    [Fact]
    public void ALadderRowOrAClanMatesRowOpensThatPlayersProfileWithTheirAchievementCounts()
    {
        // The player has more trophies than the seed clan's members, so a clan mate's row is the clan list's last.
        List<string> jobs = From(RunHost(NamedPlayer(r => r["custom"]["trophies"] = 1000), "tap FightScreenHandler.OnButtonPressed ladder\nframes 10\n" +
            "tap LeaderboardDisplayHandler.OnElementClicked\nframes 10\nshow PlayerProfilePopup\ntree PlayerProfilePopup\n" + JoinAlpha +
            "tap ClanInfoHeader.ShowClanInfo\nframes 10\ntap LeaderboardDisplayHandler.OnElementClicked\nframes 10\ntree PlayerProfilePopup\n"),
            "tap LeaderboardDisplayHandler.OnElementClicked");

        Assert.Contains(jobs, line => Sent(line, "CC_GetPlayerProfile") && line.Contains("\"searchMethod\":\"0\""));
        Assert.Contains(jobs, line => Sent(line, "CC_GetCollectedAchievementDataV2"));
        Assert.Contains("show PlayerProfilePopup", jobs);
        Assert.Contains("  playerNameTF: \"Bob1\"", jobs);
        Assert.Contains("  clanNameTF: \"No Clan\"", jobs);
        // The starting collection's five cards, as the client counted and uploaded them.
        Assert.Contains(jobs.TakeWhile(line => line != "tap ClanInfoHeader.ShowClanInfo"), line => line.StartsWith("    statsTF1") && line.EndsWith(": 5"));
        // The clan mate's profile shows the clan mate's counts, as the seed holds them.
        List<string> mate = After(jobs, "tap ClanInfoHeader.ShowClanInfo");
        Assert.Contains(mate, line => Sent(line, "CC_GetCollectedAchievementDataV2") && line.Contains("\"playerID\":\"p_dan\""));
        Assert.Contains("    playerNameTF: Dan", mate);
        Assert.Contains(mate, line => line.StartsWith("    statsTF1") && line.EndsWith(": 6"));
    }

    [Fact]
    public void AReachedAchievementIsClaimedForItsRewardAndShowsCompleted()
    {
        // The server's record holds ten donated cards, as the client counted and uploaded them, the joined-clan step it claimed
        // earlier and a streak of three wins.
        string folder = NamedPlayer(r =>
        {
            r["achievementDataCollection"]["CardsDonated"] = 10;
            r["achievementDataCollection"]["JoinedClan"] = 1;
            r["collectedSteps"]["JoinedClan"] = 1;
            r["achievementDataCollection"]["MatchesWonInStreak"] = 3;
        });
        List<string> log = RunHost(folder, "tap FightScreenHandler.OnButtonPressed achievements\nframes 10\nshow scrollerContent/AchievementDisplayHandler\n" +
            "tap AchievementDisplayHandler.OnCollectRewardClicked\nframes 10\nshow scrollerContent/AchievementDisplayHandler\n");

        // At the start the client uploads its counts and reports each reached achievement to the platform, which isn't signed in.
        Assert.Contains(log, line => Sent(line, "CC_UpdateCollectedAchievementData"));
        Assert.Contains("[Social] ReportProgress avm_ach_5 100: not signed in", log);
        Assert.Contains("[Social] ReportProgress avm_ach_6 100: not signed in", log);
        List<string> jobs = From(log, "tap FightScreenHandler.OnButtonPressed achievements");
        List<string> before = jobs.TakeWhile(line => !line.StartsWith("tap AchievementDisplayHandler")).ToList();
        Assert.Contains("  ProgressStatusText: \"10 / 10\"", before);
        Assert.Contains("  ClaimButtonGO: shown", before);
        Assert.Contains(jobs, line => Sent(line, "CC_CollectAchievementStep") && line.Contains("AchievementKey\\\":\\\"CardsDonated") && line.Contains("RewardAmount\\\":5"));
        List<string> after = jobs.SkipWhile(line => !line.StartsWith("tap AchievementDisplayHandler")).ToList();
        Assert.Contains("  CompletedGO: shown", after);
        Assert.Contains("  ClaimButtonGO: hidden", after);
        JsonNode record = JsonNode.Parse(File.ReadAllText(Path.Combine(folder, "GameSparksStandIn.json")));
        Assert.Equal(1, (int)record["collectedSteps"]["CardsDonated"]);
        Assert.Equal(55, (int)record["currency2"]);
        // The step claimed in an earlier session stays claimed through the start.
        Assert.Equal(1, (int)record["collectedSteps"]["JoinedClan"]);
    }

    [Fact]
    public void TheInboxShowsTheRecordsMailAndARewardIsClaimedThenDeleted()
    {
        string folder = NamedPlayer(r => r["inbox"] = JsonNode.Parse("[{\"_id\":{\"$oid\":\"m_1\"},\"title\":\"Gift\",\"message\":\"A gift for you\"," +
            "\"registerTime\":1700000000000,\"expireTime\":1900000000000,\"mailType\":\"item\",\"read\":false,\"claimed\":false,\"deleted\":false,\"rewardID\":\"rw_hc_1\"}," +
            "{\"_id\":{\"$oid\":\"m_2\"},\"title\":\"Hello\",\"message\":\"Plain mail\",\"registerTime\":1700000000000,\"expireTime\":1800000000000,\"mailType\":\"text\"," +
            "\"read\":false,\"claimed\":false,\"deleted\":false}]"));
        List<string> log = RunHost(folder, "frames 200\ntap FightScreenHandler.OnButtonPressed news\nframes 10\ntree NewsPopupHandler\n" +
            "tap RewardedNewsEntryHandler.HandleButtonClicked\nframes 60\ntap LuckyBoxLootDisplayHandler.OnClick\nframes 60\nshow mailContent/RewardedNewsEntryHandler\n" +
            "tap RewardedNewsEntryHandler.DeleteButtonPressed\nframes 5\ntree NewsPopupHandler\n");

        // The fight screen's badge counts the unread mail; the popup lists both mails and the news table's entry.
        Assert.Contains(log, line => line.Contains("\"totalCount\":2,\"unreadCount\":2"));
        List<string> jobs = From(log, "tap FightScreenHandler.OnButtonPressed news");
        Assert.Contains(jobs, line => Sent(line, "CC_GetInbox"));
        List<string> opened = jobs.SkipWhile(line => line != "tree NewsPopupHandler").TakeWhile(line => !line.StartsWith("tap Rewarded")).ToList();
        Assert.Contains("        headerTF: Gift", opened);
        Assert.Contains("        rewardAmountTF: 5", opened);
        Assert.Contains("        headerTF: Hello", opened);
        Assert.Contains("        headerTF: Welcome", opened);
        // The mail that expires soonest is listed first.
        Assert.True(opened.IndexOf("        headerTF: Hello") < opened.IndexOf("        headerTF: Gift"));
        // The mail's time is its date, not the server's milliseconds.
        Assert.Contains(opened, line => line.StartsWith("        timeTF: ") && line.Contains("2023"));
        // The claim opens the box of gems; once it is dismissed the mail shows claimed and can be deleted.
        Assert.Contains(jobs, line => Sent(line, "CC_ClaimInboxItem") && line.Contains("\"mailID\":\"m_1\""));
        Assert.Contains("[Engine] Loading scene 3 'LuckyBoxScene' (Additive)", jobs);
        Assert.Contains("  claimedDisplay: shown", jobs);
        Assert.Contains("  deleteButton: takes taps", jobs);
        Assert.Contains(jobs, line => Sent(line, "CC_DeleteInboxItem") && line.Contains("\"mailID\":\"m_1\""));
        List<string> deleted = jobs.SkipWhile(line => !line.StartsWith("tap RewardedNewsEntryHandler.Delete")).ToList();
        Assert.DoesNotContain("        headerTF: Gift", deleted);
        Assert.Contains("        headerTF: Hello", deleted);
        // The reward table's 5 gems are in the record.
        JsonNode record = JsonNode.Parse(File.ReadAllText(Path.Combine(folder, "GameSparksStandIn.json")));
        Assert.True((bool)record["inbox"][0]["deleted"]);
        Assert.Equal(55, (int)record["currency2"]);
    }

    [Fact]
    public void TheClanStoreSellsACardThroughTheConfirmationPopup()
    {
        string folder = ClanMember();
        List<string> jobs = From(RunHost(folder, "tap ClanScreenHandler.OnButtonPress city\nframes 10\ntap ClanBuilding.BuildingClick\nframes 5\n" +
            "tap ClanShopCardHandler.OnClick\nframes 2\nshow PurchaseConfirmationHandler\ntap PurchaseConfirmationHandler.OnConfirm false\nframes 10\ntree ClanStoreHandler\n"),
            "tap ClanScreenHandler.OnButtonPress city");

        Assert.Contains("show PurchaseConfirmationHandler", jobs);
        Assert.Contains(jobs, line => Sent(line, "CC_PurchaseClanStoreItem") && line.Contains("\"storeItemID\":\"clanshop_1\""));
        // The store table's card: its price rises by its increase and one of its three offers is gone.
        List<string> store = jobs.SkipWhile(line => line != "tree ClanStoreHandler").ToList();
        Assert.Contains("        priceTF: 110", store);
        Assert.Contains("        remainingInventoryTF: 2 left", store);
        // The player paid the 100 and has the card.
        JsonNode record = JsonNode.Parse(File.ReadAllText(Path.Combine(folder, "GameSparksStandIn.json")));
        Assert.Equal(900, (int)record["currency1"]);
        Assert.Equal(1, (int)record["custom"]["cardCollection"]["ud_1_05"]["owned"]);
    }

    [Fact]
    public void ACardOfTheBarracksInfoPopupIsUpgradedWithTheClansCardsAndTakesAHandSlotOfTheClanDeck()
    {
        // Flamer, the last card the barracks' list shows, is the player's but not the clan's: it can't be chosen.
        string folder = ClanMember();
        const string Barracks = "tap ClanScreenHandler.OnButtonPress city\nframes 10\ntap ClanCityUIHandler.OnButtonPress barracks\nframes 5\n" +
            "tap cardScrollerContent/CardHandler.OnClick\nframes 2\nshow CardInfoPopupHandler\n";
        List<string> unheld = From(RunHost(folder, Barracks + "tree CardInfoPopupHandler\n"), "tap ClanScreenHandler.OnButtonPress city");
        Assert.DoesNotContain(After(unheld, "tree CardInfoPopupHandler"), line => line.Trim() == "selectionButton");
        // Once the clan owns it (and the four cards its upgrade takes), it is upgraded and takes a hand slot.
        EditRecord(folder, record => record["clanBarracks"]["cardCollection"]["ud_1_07"] = JsonNode.Parse("{\"uniqueID\":\"ud_1_07\",\"level\":1,\"owned\":4}"));
        List<string> jobs = From(RunHost(folder, Barracks + "tap CardInfoPopupHandler.OnButtonPressed toggleSkin\n" +
            "tap CardInfoPopupHandler.OnButtonPressed upgrade\nframes 5\nshow CardInfoPopupHandler\n" +
            "tap CardInfoPopupHandler.OnButtonPressed select\nframes 2\ntap slot0/CardHandler.OnClick\nframes 5\nshow ClanBarracksHandler\n"), "tap ClanScreenHandler.OnButtonPress city");

        Assert.Contains("  unitNameTF: \"Flamer\"", jobs);
        Assert.Contains("  selectionButton: takes taps", jobs);
        // After the upgrade the popup still shows the clan's card, at level 2: its next level takes the common row's 10 cards.
        Assert.Contains(jobs, line => Sent(line, "CC_UpgradeClanCard") && line.Contains("\"cardID\":\"ud_1_07\""));
        List<string> upgraded = After(jobs, "tap CardInfoPopupHandler.OnButtonPressed upgrade");
        Assert.Equal("\"10\"", Shown(upgraded, "show CardInfoPopupHandler", "upgradeCardCostTF"));
        Assert.Contains(jobs, line => Sent(line, "CC_UpdateClanDeck") && line.Contains("\"cardID\":\"ud_1_07\",\"slotIndex\":\"0\""));
        Assert.Contains("  selectedStateUI: hidden", jobs);
        Assert.Contains("\"unitIDs\":[\"ud_1_07\",\"ud_1_02\"", File.ReadAllText(Path.Combine(folder, "GameSparksStandIn.json")).Replace(" ", "").Replace("\n", ""));
        // The skin toggled on the clan's card is not the player's own Flamer's.
        Assert.Equal(0, (int)Record(folder)["custom"]["cardCollection"]["ud_1_07"]["skinIndex"]);
    }
}

// The ladder's prize ranges: "rank:rewardId" pairs of the season config, each prize covering the zero-based
// positions after the previous prize up to its rank, at most five prizes.
public class LadderPrizeRuleTests : RuleTestBase
{
    static LadderInfo Prizes(string rewards)
    {
        GlobalAppData data = NewAppData();
        data.seasonConfig.Add(new SeasonConfig { seasonType = "player", rewards = rewards });
        foreach (string id in new[] { "a", "b", "c", "d", "e", "f" })
        {
            data.rewardDictionary[id] = new rewardData { uniqueID = id, type = "hc", itemID = "", amount = id[0] - 'a' + 1 };
        }
        GameObject go = new GameObject("backend");
        go.SetActive(false);
        BackendManager backend = go.AddComponent<BackendManager>();
        LadderInfo ladder = new LadderInfo();
        typeof(BackendManager).GetMethod("CreateLadderPrizeInfo", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(backend, new object[] { ladder, "player" });
        return ladder;
    }

    [Fact]
    public void EachPrizeCoversThePositionsAfterThePreviousOneUpToItsRank()
    {
        LadderInfo ladder = Prizes("1:a|3:b|10:c");

        Assert.Equal(new[] { (0, 0), (1, 2), (3, 9) }, ladder.prizes.Select(p => (p.maxPos, p.minPos)));
        Assert.Equal(new[] { 1, 2, 3 }, ladder.prizes.Select(p => p.amount));
    }

    [Fact]
    public void AtMostFivePrizesAreRead()
    {
        LadderInfo ladder = Prizes("1:a|2:b|3:c|4:d|5:e|6:f");

        Assert.Equal(5, ladder.prizes.Count);
        Assert.Equal((4, 4), (ladder.prizes[4].maxPos, ladder.prizes[4].minPos));
    }
}
