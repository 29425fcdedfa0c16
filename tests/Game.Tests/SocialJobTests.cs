using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

// The social jobs from the menu (the clan city), and the ladder's prize ranges they rest on.
public class SocialJobTests
{
    const string SkipTutorial = "tap SkipTutorialPopupHandler.OnCancelBtnClicked\ntap SkipTutorialPopupHandler.OnCancelBtnClicked\n" +
        "frames 40\ntap LuckyBoxLootDisplayHandler.OnClick\nframes 40\ntap LuckyBoxLootDisplayHandler.OnClick\nframes 40\n";

    /// <summary>Runs the host as its own process on the data folder with the given input; answers its output lines.</summary>
    static List<string> RunHost(string dataFolder, string input)
    {
        ProcessStartInfo start = new ProcessStartInfo("dotnet")
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            UseShellExecute = false
        };
        start.ArgumentList.Add(typeof(Host).Assembly.Location);
        start.ArgumentList.Add(dataFolder);
        using (Process host = Process.Start(start))
        {
            host.StandardInput.Write(input + "quit\n");
            host.StandardInput.Close();
            string output = host.StandardOutput.ReadToEnd();
            host.WaitForExit();
            return output.Split('\n').Select(line => line.TrimEnd('\r')).ToList();
        }
    }

    /// <summary>
    /// A player who skipped the tutorial and is a co-leader of a clan (as the server's record holds it): the clan
    /// with its three plots (an empty one, a locked one and a full gold farm), its store and its barracks.
    /// </summary>
    static string ClanMember()
    {
        string folder = Path.Combine(Path.GetTempPath(), "game-tests-" + Path.GetRandomFileName());
        RunHost(folder, SkipTutorial);
        string path = Path.Combine(folder, "GameSparksStandIn.json");
        JsonObject record = JsonNode.Parse(File.ReadAllText(path)).AsObject();
        string me = (string)record["playerId"];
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
        File.WriteAllText(path, record.ToJsonString());
        return folder;
    }

    [Fact]
    public void TheClanCityHarvestsChangesAFarmDonatesAndOpensTheStoreAndTheBarracks()
    {
        string folder = ClanMember();
        List<string> log = RunHost(folder, "tap ClanScreenHandler.OnButtonPress city\nframes 10\n" +
            "tap BuildingPlotUIButtonHandler.OnCollectClicked\nframes 5\n" +
            "tap BuildingPlotUIButtonHandler.OnClick\ntap BuildingInfoPopupHandler.ChangeButtonPressed\nframes 2\ntap FarmTypeButton.OnClick\nframes 5\n" +
            "tap ClanCityUIHandler.OnButtonPress donateSC\ntap ClanCurrencyDonationButton.OnClick\ntap PurchaseConfirmationHandler.OnConfirm false\nframes 5\n" +
            "tap ClanBuilding.BuildingClick\nframes 5\n" +
            "tap ClanCityUIHandler.OnButtonPress barracks\nframes 5\nscenes\n");

        List<string> jobs = log.Skip(log.IndexOf("tap ClanScreenHandler.OnButtonPress city")).ToList();
        Assert.DoesNotContain(jobs, line => line.Contains("Exception") || line.StartsWith("tap: "));
        Assert.Contains("[Engine] Loading scene 8 'ClanCityScene' (Additive)", jobs);
        // The full gold farm (plot 3) is harvested, then changed to a chest farm (the last type button) through its info popup's type buttons.
        Assert.Contains(jobs, line => line.Contains("\"eventKey\":\"CC_HarvestClanFarm\",\"farmID\":\"farm_3\""));
        Assert.Contains(jobs, line => line.Contains("\"eventKey\":\"CC_UnlockClanFarm\",\"plotIndex\":\"2\",\"farmType\":\"4\",\"isChangingType\":\"1\""));
        Assert.Contains(jobs, line => line.StartsWith("[GameSparks] answer") && line.Contains("\"farmID\":\"farm_3\",\"farmType\":4"));
        // A donation of the last option, then the transaction the client reports from its donation table.
        Assert.Contains(jobs, line => line.Contains("\"eventKey\":\"CC_DonateClanCurrency\",\"donationID\":\"cd_4\""));
        Assert.Contains(jobs, line => line.Contains("\"eventKey\":\"CC_SendTransactionData\",\"currencyUsed\":\"sc\",\"currencyAmount\":\"1000\""));
        Assert.Contains(jobs, line => line.StartsWith("[GameSparks] answer") && line.Contains("\"storeData\":{\"storeID\":\"st_1\""));
        Assert.Contains(jobs, line => line.StartsWith("[GameSparks] answer") && line.Contains("\"barracks\":{\"cardCollection\""));
        Assert.Contains("scene 8 'ClanCityScene' (active)", jobs);
        Assert.Contains("\"farmType\":4", File.ReadAllText(Path.Combine(folder, "GameSparksStandIn.json")).Replace(" ", "").Replace("\n", ""));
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
