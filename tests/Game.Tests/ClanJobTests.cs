/*
 * Drives the clan screens end to end through the host, then checks the clan rules those screens
 * depend on directly. ClanJobTests builds one prepared player device on first use, and each test
 * runs the host on a copy of it with a newline-separated script of commands: taps, frame waits,
 * typing into a named field, and tree dumps. The assertions match whole output lines, either
 * fragments of the JSON sent to or received from the GameSparks service or indented lines of a
 * tree dump. ClanRuleTests skips the host and calls ClanData and the news deserializer itself,
 * reading the role table from the project's data folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using Xunit;
using static HostRun;

// The clan jobs, each run from the start by taps in the host, and the rules they rest on. The player comes back to
// the menu having chosen the name "Alice", seen the menu's hints, won 500 trophies and collected 3 extra Riflemen
// (ud_1_01), the card a clan mate of the seed's "Alpha Wolves" asks for.
public class ClanJobTests
{
    /// <summary>
    /// Every script that starts at the menu begins here; the 60 frames give the clan screen time to
    /// open before the next tap arrives.
    /// </summary>
    const string ToClan = "tap UIManager.OnButtonPressed 1\nframes 60\n";
    /// <summary>
    /// Creating a clan also means naming it: the name is typed into the popup's field before the
    /// create tap, and the 20 frames leave room for the create request and its answer.
    /// </summary>
    const string Create = ToClan + "tap ClanScreenHandler.OnButtonPress create\nframes 5\ntype clanNameIF Red Foxes\n" +
        "tap ClanCreatePopup.OnButtonPress create\nframes 20\n";

    /// <summary>
    /// The device is built once and shared; tests never run on it directly but on copies, so one
    /// test's changes never reach another.
    /// </summary>
    static readonly Lazy<string> s_player = new Lazy<string>(MakePlayer);

    /// <summary>
    /// Skips the tutorial and then edits the saved player record, so every clan job starts from the
    /// same known profile.
    /// </summary>
    static string MakePlayer()
    {
        return NewPlayer(SkipTutorial, record =>
        {
            record["custom"]["username"] = "Alice";
            // 500 trophies meets the 400 minimum that the created clan's edit sets, but not the
            // 800 Iron Guard asks for, which is what the refused-join test depends on.
            record["custom"]["trophies"] = 500;
            // With 3 owned, donating 1 leaves 2, the owned count the donation test expects in the
            // ProfileUpdated message.
            record["custom"]["cardCollection"]["ud_1_01"]["owned"] = 3;
            record["completedConditionalTutorials"] = new JsonArray("ct_001", "ct_005", "ct_006");
        });
    }

    /// <summary>Runs the host on a copy of the player's device with the given taps; answers the output lines from
    /// the first tap on.</summary>
    static List<string> Play(string input)
    {
        // Each call copies the shared device again, so each script sees the profile exactly as
        // MakePlayer left it.
        List<string> log = RunHost(CopyOf(s_player.Value), input);
        // Drops the start-up output so that searches with After only see what the script caused;
        // if no line starts with "tap ", FindIndex answers -1 and Skip(-1) keeps the whole log.
        return log.Skip(log.FindIndex(line => line.StartsWith("tap "))).ToList();
    }

    [Fact]
    public void CreatingAClanSendsItsSettingsAndShowsItAndItsLeaderCanEditIt()
    {
        // The second create tap confirms the edit in the same popup; the 0.1 passed to
        // UpdateTrophiesNeeded is checked below through the 400 minimum it yields.
        List<string> log = Play(Create + "tree ClanInfoHeader\ntap ClanInfoHeader.ShowClanInfo\nframes 10\ntap ClanInfoPopup.OnButtonPress edit\n" +
            "type clanDescriptionIF We play every day\ntap ClanCreatePopup.UpdateTrophiesNeeded 0.1\ntap ClanCreatePopup.OnButtonPress create\nframes 20\n" +
            "tap ClanInfoHeader.ShowClanInfo\nframes 10\ntree ClanInfoPopup\n" +
            "tap ClanScreenHandler.OnButtonPress city\nframes 10\ntap ClanBuilding.BuildingClick\nframes 5\ntap ClanCityUIHandler.OnButtonPress barracks\nframes 5\n");

        NoException(log);
        // A create is told apart from an edit by its commandType, "cr" here and "ed" for the edit
        // below.
        Assert.Contains(log, line => line.Contains("\"eventKey\":\"CC_UpsertClan\",\"clanName\":\"Red Foxes\"") && line.Contains("\"commandType\":\"cr\""));
        // The creation costs the 50 credits the popup shows (the global variables' clanCreationCost).
        Assert.Contains(log, line => line.Contains("\"profileData\":{\"hardCurrency\":0}"));
        // Assert.Contains on a list compares whole elements, so the expected line must match the
        // tree's indentation exactly; a change in nesting depth breaks the match.
        Assert.Contains("    clanNameTF: Red Foxes", After(log, "tree ClanInfoHeader"));
        Assert.Contains(log, line => line.Contains("\"clanDesc\":\"We play every day\",\"emblemID\":0,\"minTrophies\":400") && line.Contains("\"commandType\":\"ed\""));
        List<string> info = After(log, "tree ClanInfoPopup");
        Assert.Contains("    clanDescriptionTF: We play every day", info);
        Assert.Contains("    clanTrophiesNeededTF: 400", info);
        // The new clan's city opens its store and barracks.
        Assert.Contains(log, line => line.StartsWith("[GameSparks] answer") && line.Contains("\"storeData\":{\"storeID\""));
        // The city needs two answers, one carrying the store and one carrying the barracks' card
        // collection; the check looks only at answer lines, not requests.
        Assert.Contains(log, line => line.StartsWith("[GameSparks] answer") && line.Contains("\"barracks\":{\"cardCollection\""));
    }

    [Fact]
    public void BrowsingListsTheSeedsClansSearchingNarrowsThemAndJoiningShowsTheClan()
    {
        List<string> log = Play(ToClan + "tap ClanScreenHandler.OnButtonPress join\nframes 5\ntree ClanSelectPopup\ntype clanSearchField alpha\n" +
            "tap ClanSelectPopup.OnButtonPress search\nframes 5\ntree ClanSelectPopup\ntap ClanScrollerEntry.OnClick\nframes 5\n" +
            "tap ClanInfoPopup.OnButtonPress join\nframes 20\ntree ClanInfoHeader\ntap ClanScreenHandler.OnButtonPress city\nframes 10\n");

        // Nothing faults, in the clan's city either.
        NoException(log);
        Assert.Contains("[Engine] Loading scene 8 'ClanCityScene' (Additive)", log);
        Assert.Contains(log, line => line.StartsWith("[GameSparks] request") && line.Contains("CC_GetClanList"));
        List<string> list = After(log, "tree ClanSelectPopup");
        // TakeWhile stops at the "type" command, so only the first dump's clan names are counted;
        // Split(": ")[1] keeps the text after the field name.
        Assert.Equal(new[] { "Alpha Wolves", "Iron Guard" }, list.TakeWhile(line => !line.StartsWith("type")).Where(line => line.Contains("clanNameTF")).Select(line => line.Split(": ")[1]));
        Assert.Contains(log, line => line.Contains("\"eventKey\":\"CC_SearchClan\",\"clanName\":\"alpha\""));
        // Calling After twice steps past the first dump and reaches the second, taken after the
        // search.
        List<string> found = After(After(log, "tree ClanSelectPopup"), "tree ClanSelectPopup");
        // This time the dump ends at the next "tap", so the scroller entry's click output is left
        // out.
        Assert.Equal(new[] { "Alpha Wolves" }, found.TakeWhile(line => !line.StartsWith("tap")).Where(line => line.Contains("clanNameTF")).Select(line => line.Split(": ")[1]));
        Assert.Contains(log, line => line.Contains("\"eventKey\":\"CC_JoinClan\",\"clanID\":\"cl_alpha\""));
        Assert.Contains("    clanNameTF: Alpha Wolves", After(log, "tree ClanInfoHeader"));
    }

    [Fact]
    public void AJoinBelowTheClansTrophyMinimumIsRefusedOnTheClientWithoutARequest()
    {
        List<string> log = Play(ToClan + "tap ClanScreenHandler.OnButtonPress join\nframes 5\ntype clanSearchField iron\n" +
            "tap ClanSelectPopup.OnButtonPress search\nframes 5\ntap ClanScrollerEntry.OnClick\nframes 5\ntree ClanInfoPopup\n" +
            "tap ClanInfoPopup.OnButtonPress join\nframes 5\ntree PopupMessageHandler\n");

        NoException(log);
        Assert.Contains("    clanTrophiesNeededTF: 800", After(log, "tree ClanInfoPopup"));
        // No CC_JoinClan line at all means the refusal happened before any request was sent, not
        // after a server reply.
        Assert.DoesNotContain(log, line => line.Contains("CC_JoinClan"));
        Assert.Contains("    bodyTF: Not Enough Medals", After(log, "tree PopupMessageHandler"));
    }

    [Fact]
    public void LeavingAfterTheConfirmationSendsTheLeaveAndShowsJoinOrCreateAgain()
    {
        List<string> log = Play(JoinAlpha + "tap ClanScreenHandler.LeaveClan\nframes 5\ntap PopupMessageHandler.OnClick true\nframes 20\ntree ClanScreenHandler\n");

        NoException(log);
        List<string> left = After(log, "tap PopupMessageHandler.OnClick");
        Assert.Contains(left, line => line.StartsWith("[GameSparks] request") && line.Contains("CC_LeaveClan"));
        List<string> screen = After(left, "tree ClanScreenHandler");
        Assert.Contains("    joinCreateDisplay", screen);
        // The member screen's field name is matched as it is spelled in the tree.
        Assert.DoesNotContain("    clainMainScreen", screen);
    }

    [Fact]
    public void AChatMessageIsPostedAndComesBackThroughTheTeamChatListenerIntoTheNews()
    {
        List<string> log = Play(JoinAlpha + "type clanMessageIF Hello clan\ntap ClanScreenHandler.PostMessage\nframes 10\ntree ClanNewsDisplay\n");

        NoException(log);
        Assert.Contains(log, line => line.Contains("\"eventKey\":\"CC_PostChatMessage\",\"msg\":\"Hello clan\""));
        Assert.Contains("GameSparks.Api.Messages.TeamChatMessage", log);
        List<string> news = After(log, "tree ClanNewsDisplay");
        // Each news entry's header line comes just before its body line, so the header is read one
        // line up.
        int mine = news.IndexOf("        bodyTF: Hello clan");
        // A mine above 0 both proves the body was found (IndexOf answers -1 otherwise) and
        // guarantees a line before it to read.
        Assert.True(mine > 0 && news[mine - 1] == "        headerTF: Alice", "the news shows Alice's message");
    }

    [Fact]
    public void TheClansNewsShowsEachEntryTypeByItsOwnEntry()
    {
        List<string> log = Play(JoinAlpha + "tree ClanNewsDisplay\n");

        NoException(log);
        Assert.Contains(log, line => line.StartsWith("[GameSparks] request") && line.Contains("CC_GetClanNews"));
        List<string> news = After(log, "tree ClanNewsDisplay");
        Assert.Contains("      giftPrefab", news);
        Assert.Contains("        giftProgressTF: 2 / 10", news);
        Assert.Contains("        bodyTF: Dan was promoted to Elder.", news);
        Assert.Contains("        bodyTF: Clan News Player Joined", news);
        Assert.Contains("        bodyTF: Welcome to the Alpha Wolves!", news);
        // The history runs oldest first, so the newest entry ends at the bottom, where the news scrolls to.
        Assert.True(news.IndexOf("        bodyTF: Welcome to the Alpha Wolves!") < news.IndexOf("        TxtsChallengerNames0: Dan"), "Cat's welcome (10:00) comes before Dan's battle request (14:00)");
    }

    [Fact]
    public void AGiftRequestIsPostedAndADonationGoesToAClanMatesRequest()
    {
        // Opening the picker and tapping a card posts a request; the same script is run again
        // below once the wait is over.
        const string Request = "tap ClanScreenHandler.OnButtonPress requestGift\nframes 5\ntap CardHandler.OnClick\nframes 20\ntree ClanNewsDisplay\n";
        // The device is kept rather than copied per run, so the second run starts already in the
        // clan, with this run's request on record.
        string device = CopyOf(s_player.Value);
        List<string> log = RunHost(device, JoinAlpha + "tap GiftItemNewsEntry.OnGiftButtonPress\nframes 10\ntree GiftItemNewsEntry\n" + Request);

        NoException(log);
        Assert.Contains(log, line => line.Contains("\"eventKey\":\"CC_SendClanGiftV2\",\"receiverID\":\"p_dan\",\"itemID\":\"ud_1_01\",\"amountToDonate\":\"1\""));
        Assert.Contains(log, line => line.Contains("\"msgType\":\"ProfileUpdated\"") && line.Contains("\"ud_1_01\":{\"uniqueID\":\"ud_1_01\",\"level\":1,\"owned\":2"));
        // The mate's request moves from 2 to 3 of 10 after the single card donated.
        Assert.Contains("    giftProgressTF: 3 / 10", After(log, "tree GiftItemNewsEntry"));
        // The request asks for the picker's last card, the Flamer (ud_1_07).
        Assert.Contains(log, line => line.Contains("\"eventKey\":\"CC_PostClanGiftRequest\",\"itemID\":\"ud_1_07\""));
        List<string> news = After(log, "tree ClanNewsDisplay");
        Assert.Contains("        giftProgressTF: 0 / 10", news);
        Assert.Contains("        headerTF: Alice", news);
        // Once the wait is over a new request takes the place of Alice's open one.
        EditRecord(device, record => record["custom"]["lastClanGiftRequestTime"] = "2020-01-01T00:00:00");
        // ToClan is enough here because the device already belongs to the clan from the first run.
        news = After(RunHost(device, ToClan + Request), "tree ClanNewsDisplay");
        // Assert.Single with a value demands exactly one matching line, so the older open request
        // must be gone rather than shown next to the new one.
        Assert.Single(news, "        giftProgressTF: 0 / 10");
    }

    [Fact]
    public void TheLeaderPromotesAMemberFromTheProfilePopupAndKicksThem()
    {
        List<string> log = Play(Create + "tap ClanInfoHeader.ShowClanInfo\nframes 10\ntap LeaderboardDisplayHandler.OnElementClicked\nframes 10\n" +
            "tree PlayerProfilePopup\ntap PlayerProfilePopup.OnPromoteButton\nframes 10\ntree PlayerProfilePopup\ntap PlayerProfilePopup.OnKickButton\nframes 20\n" +
            "tap ClanInfoHeader.ShowClanInfo\nframes 10\ntree ClanInfoPopup\n");

        NoException(log);
        Assert.Contains(log, line => line.Contains("\"eventKey\":\"CC_GetPlayerProfile\",\"lookupName\":\"p_bob\""));
        List<string> profile = After(log, "tree PlayerProfilePopup");
        Assert.Contains("    clanRankTF: Member", profile);
        Assert.Contains("    kickBtn", profile);
        Assert.Contains(log, line => line.Contains("\"eventKey\":\"CC_PromoteClanMember\",\"playerID\":\"p_bob\",\"isPromoting\":\"1\""));
        Assert.Contains("    clanRankTF: Elder", After(profile, "tree PlayerProfilePopup"));
        Assert.Contains(log, line => line.Contains("\"eventKey\":\"CC_KickClanMember\",\"playerID\":\"p_bob\""));
        List<string> members = After(log, "tree ClanInfoPopup");
        Assert.Contains("        usernameTF: Ann", members);
        Assert.DoesNotContain("        usernameTF: Bob", members);
    }

    [Fact]
    public void TheClanInfoRanksTheMembersAndTheGlobalLadderRanksTheClans()
    {
        List<string> log = Play(JoinAlpha + "tap ClanInfoHeader.ShowClanInfo\nframes 10\ntree ClanInfoPopup\n" +
            "tap ClanScreenHandler.OnButtonPress ladder\nframes 20\ntree GlobalClanLeaderboard\n");

        NoException(log);
        Assert.Contains(log, line => line.Contains("\"eventKey\":\"CC_GetClanMembers\",\"clanID\":\"cl_alpha\""));
        List<string> members = After(log, "tree ClanInfoPopup");
        // The expected order is the popup's ranking, with the player who just joined last.
        Assert.Equal(new[] { "Cat", "Dan", "Alice" }, members.TakeWhile(line => !line.StartsWith("tap")).Where(line => line.Contains("usernameTF")).Select(line => line.Split(": ")[1]));
        Assert.Contains(log, line => line.StartsWith("[GameSparks] request") && line.Contains("CC_GetClanLeaderboard"));
        List<string> ladder = After(log, "tree GlobalClanLeaderboard");
        // Chunk(2) pairs each name line with the rank line that follows it, which depends on every
        // ladder entry printing its name before its rank.
        Assert.Equal(new[] { "Iron Guard: 1", "Alpha Wolves: 2" }, ladder.Where(line => line.Contains("clanNameTF") || line.Contains("clanRankTF"))
            .Select(line => line.Split(": ")[1]).Chunk(2).Select(pair => pair[0] + ": " + pair[1]));
    }
}

// The rules the clan jobs rest on: who may do what in a clan, and which news entry each news type makes.
public class ClanRuleTests : RuleTestBase
{
    [Fact]
    public void TheRoleTablesPrivilegesFollowThePlayersPlaceInTheClansRoleLists()
    {
        GlobalAppData app = NewAppData();
        // The live role table is read, so the privileges checked follow the game's data, not
        // values set up in the test.
        app.clanRolesList = JsonSerializer.Deserialize<List<clanRoles>>(File.ReadAllText(FindTable("clanRoles.json")));
        app.playerProfile = new ProfileData { userID = "me" };
        // The index of each of the four lists is the role; every list starts empty and the loop
        // below fills one at a time.
        ClanData clan = new ClanData { clanRoles = new ClanData.ClanRole { idList = new List<List<string>> { new List<string>(), new List<string>(), new List<string>(), new List<string>() } } };
        string[] privileges = new string[4];
        for (int role = 0; role < 4; role++)
        {
            // Clearing every list first leaves the player in exactly one role on each pass.
            clan.clanRoles.idList.ForEach(list => list.Clear());
            clan.clanRoles.idList[role].Add("me");
            // Each role is recorded as "edit/kick", so a single array comparison checks all eight
            // answers.
            privileges[role] = clan.DoIHavePrivilege(ClanPrivilege.changeClanSettings) + "/" + clan.DoIHavePrivilege(ClanPrivilege.kickMember);
        }
        // Leader and co-leader edit and kick, an elder kicks, a member does neither.
        Assert.Equal(new[] { "True/True", "True/True", "False/True", "False/False" }, privileges);
        // With the player in no list at all, GetMyRole still answers Member.
        clan.clanRoles.idList.ForEach(list => list.Clear());
        Assert.Equal(ClanRoleType.Member, clan.GetMyRole());
    }

    [Fact]
    public void EachNewsBodyTypeBecomesItsOwnNewsClassAndPlainTextIsChat()
    {
        // The dictionary has the shape of a news entry in a server answer; only the body changes
        // from one case to the next.
        Func<string, NewsItem> news = body => GameSparksDeserializationHelper.GetNewsItemFromObject(new Dictionary<string, object>
        {
            { "id", "n1" }, { "header", "Cat" }, { "body", body }, { "registerTime", "2026-01-01T10:00:00Z" }
        });

        NewsItem chat = news("Hello");
        // A body that is not JSON is taken as a chat message; the enum member is used as it is
        // spelled.
        Assert.Equal(NewsItemType.ClanChatMesasge, chat.newsType);
        NewsItem gift = news("{\"type\":\"ClanCardGift\",\"itemID\":\"ud_1_01\",\"ownerID\":\"p_dan\",\"maxAmount\":10,\"currentAmount\":2}");
        Assert.IsType<ClanNewsGiftItem>(gift);
        Assert.Equal(2, ((ClanNewsGiftItem)gift).currentAmount);
        // The entry's id comes from the wrapper dictionary, not from the body, even for a typed
        // entry.
        Assert.Equal("n1", gift.id);
        Assert.IsType<ClanNewsPlayerJoined>(news("{\"type\":\"ClanPlayerJoined\",\"playerName\":\"Dan\"}"));
        NewsItem role = news("{\"type\":\"ClanRoleUpdated\",\"playerID\":\"p_dan\",\"newRole\":2,\"isPromoted\":true}");
        Assert.Equal(NewsItemType.ClanRoleUpdated, role.newsType);
        // The number 2 in the body becomes the Elder role.
        Assert.Equal(ClanRoleType.Elder, ((ClanNewsRoleUpdated)role).newRole);
        Assert.Equal(NewsItemType.KickClanMember, news("{\"type\":\"KickClanMember\",\"ownerID\":\"p_bob\"}").newsType);
        // A body with no type is a card gift.
        Assert.Equal(NewsItemType.ClanCardGift, news("{\"itemID\":\"ud_1_02\"}").newsType);
    }

    static string FindTable(string name)
    {
        // Climbs from the test binaries' folder toward the root until some ancestor holds
        // Assets/DataTable with the table, so the tests run from any build output path.
        for (DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
        {
            string path = Path.Combine(dir.FullName, "Assets", "DataTable", name);
            if (File.Exists(path))
            {
                return path;
            }
        }
        // Reaching the root without finding the table fails the test with the table's name.
        throw new FileNotFoundException(name);
    }
}
