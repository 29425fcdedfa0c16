// Stand-in for the game's GameSparks server (outside service): the clan events, answered from the player's record
// (the player's own clan, kept as the requests send it) and from the seed's clans and players. It keeps one rule
// of the game's tables: creating a clan costs the player GlobalVariables' clanCreationCost in hard currency.
using System;
using System.Collections.Generic;
using System.Linq;
using GameSparks.Core;

namespace GameSparks
{
    /// <summary>
    /// The record's "clan" is the player's clan: its fields as ClanData reads them, "members" (player ids, the
    /// player's own among them) and "news" (entries as CC_GetClanNews answers them). The seed's "clanSeed" holds
    /// "players" (profiles by id), "clans" (the other clans, in the same layout), "newClan" (the fields and seed
    /// members a created clan starts with), "store" and "barracks" (the clan store and barracks a clan the player
    /// enters starts with, kept in the record's "clanStore" and "clanBarracks") and "giftRequestAmount" (the cards
    /// a gift request asks for).
    /// </summary>
    public static partial class GameSparksStandInService
    {
        static partial void AddClanHandlers()
        {
            EventHandlers.Add("CC_GetClanInfo", a => Script("result", ClanSummary(OwnClan()) ?? new Dictionary<string, object> { { "clanID", "" } }));
            EventHandlers.Add("CC_UpsertClan", UpsertClan);
            EventHandlers.Add("CC_GetClanList", a => ClanList(SeedClans()));
            EventHandlers.Add("CC_SearchClan", a => ClanList(SeedClans().Where(c => ((string)c["clanName"]).IndexOf((string)Value(a, "clanName") ?? "", StringComparison.OrdinalIgnoreCase) >= 0)));
            EventHandlers.Add("CC_JoinClan", JoinClan);
            EventHandlers.Add("CC_LeaveClan", a => SetClan(null));
            EventHandlers.Add("CC_GetClanMembers", ClanMembers);
            EventHandlers.Add("CC_GetClanNews", a => Script("result", new Dictionary<string, object> { { "news", OwnClan() == null ? new List<object>() : (List<object>)OwnClan()["news"] } }));
            EventHandlers.Add("CC_PostChatMessage", PostChatMessage);
            EventHandlers.Add("CC_PostClanGiftRequest", PostClanGiftRequest);
            EventHandlers.Add("CC_SendClanGiftV2", SendClanGift);
            EventHandlers.Add("CC_KickClanMember", KickClanMember);
            EventHandlers.Add("CC_PromoteClanMember", PromoteClanMember);
            EventHandlers.Add("CC_GetClanLeaderboard", a => Script("result", new Dictionary<string, object>
            {
                { "leaderboard", SeedClans().Where(c => OwnClan() == null || !Equals(c["clanID"], OwnClan()["clanID"])).Concat(OwnClan() == null ? new Dictionary<string, object>[0] : new[] { OwnClan() })
                    .OrderByDescending(c => Convert.ToInt32(c["trophies"])).Select(ClanSummary).ToList<object>() }
            }));
            // A clan member's row opens the member's profile (the player profile area may answer this event too).
            if (!EventHandlers.ContainsKey("CC_GetPlayerProfile"))
            {
                EventHandlers.Add("CC_GetPlayerProfile", PlayerProfile);
            }
        }

        static Dictionary<string, object> ClanSeed
        {
            get { return Field("clanSeed") as Dictionary<string, object> ?? new Dictionary<string, object>(); }
        }

        static IEnumerable<Dictionary<string, object>> SeedClans()
        {
            return (Value(ClanSeed, "clans") as List<object> ?? new List<object>()).Cast<Dictionary<string, object>>();
        }

        /// <summary>The player's clan, its finished builds applied (the social area's clan city rule).</summary>
        static Dictionary<string, object> OwnClan()
        {
            return SocialClan();
        }

        static string PlayerName
        {
            get { return Value(Profile, "username") as string ?? Field("displayName") as string ?? ""; }
        }

        static string Now
        {
            get { return DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ"); }
        }

        /// <summary>A clan as the client's ClanData reads it: its fields, with its member count.</summary>
        static Dictionary<string, object> ClanSummary(Dictionary<string, object> clan)
        {
            if (clan == null)
            {
                return null;
            }
            Dictionary<string, object> summary = new Dictionary<string, object>(clan);
            summary.Remove("members");
            summary.Remove("news");
            summary["playerCount"] = ((List<object>)clan["members"]).Count;
            return summary;
        }

        static Dictionary<string, object> ClanList(IEnumerable<Dictionary<string, object>> clans)
        {
            return Script("result", new Dictionary<string, object> { { "clanList", clans.Select(ClanSummary).ToList<object>() } });
        }

        static Dictionary<string, object> FindClan(string clanId)
        {
            Dictionary<string, object> own = OwnClan();
            return own != null && Equals(own["clanID"], clanId) ? own : SeedClans().FirstOrDefault(c => Equals(c["clanID"], clanId));
        }

        /// <summary>The player's own profile from the record, or a seed player's.</summary>
        static Dictionary<string, object> Player(string playerId)
        {
            if (playerId == (string)Field("playerId"))
            {
                Dictionary<string, object> own = new Dictionary<string, object>(Profile);
                own["userID"] = playerId;
                own["username"] = PlayerName;
                own["lastSeen"] = Now;
                return own;
            }
            return Value((Dictionary<string, object>)Value(ClanSeed, "players") ?? new Dictionary<string, object>(), playerId) as Dictionary<string, object>;
        }

        static List<List<object>> RoleLists(Dictionary<string, object> clan)
        {
            return ((List<object>)((Dictionary<string, object>)clan["clanRoles"])["idList"]).Cast<List<object>>().ToList();
        }

        /// <summary>The index of the role list holding the player (0 leader), or 3, a member, as ClanData reads it.</summary>
        static int RoleOf(Dictionary<string, object> clan, string playerId)
        {
            List<List<object>> lists = RoleLists(clan);
            int role = lists.FindIndex(l => l.Contains(playerId));
            return role < 0 ? 3 : role;
        }

        /// <summary>Makes the clan the player's own (null: none), and keeps its id in the player's profile. A clan the
        /// player enters comes with the seed's store and barracks.</summary>
        static Dictionary<string, object> SetClan(Dictionary<string, object> clan)
        {
            if (clan != OwnClan())
            {
                Record["clanStore"] = clan == null ? null : ReadObject(GSJson.Write(Value(ClanSeed, "store"), false));
                Record["clanBarracks"] = clan == null ? null : ReadObject(GSJson.Write(Value(ClanSeed, "barracks"), false));
            }
            Record["clan"] = clan;
            Profile["clanID"] = clan == null ? "" : clan["clanID"];
            return Script("result", new Dictionary<string, object> { { "clanID", Profile["clanID"] } });
        }

        static Dictionary<string, object> AddNews(Dictionary<string, object> clan, string header, string body)
        {
            Dictionary<string, object> entry = new Dictionary<string, object>
            {
                { "id", Guid.NewGuid().ToString("N") }, { "header", header }, { "body", body }, { "registerTime", Now }
            };
            ((List<object>)clan["news"]).Add(entry);
            return entry;
        }

        /// <summary>Tells the clan's chat of a change to the clan: the body's type with the clan's fields named. A
        /// kept one is a news entry too.</summary>
        static void PushClanUpdate(Dictionary<string, object> clan, Dictionary<string, object> body, bool keep, params string[] fields)
        {
            body["clanData"] = fields.ToDictionary(f => f, f => clan[f]);
            Dictionary<string, object> entry = keep ? AddNews(clan, "", GSJson.Write(body, false))
                : new Dictionary<string, object> { { "id", Guid.NewGuid().ToString("N") }, { "header", "" }, { "body", GSJson.Write(body, false) } };
            PushMessage(new Dictionary<string, object>
            {
                { "@class", ".TeamChatMessage" }, { "chatMessageId", entry["id"] }, { "who", entry["header"] }, { "message", entry["body"] }
            });
        }

        /// <summary>Tells the client the profile's fields named, as they now stand.</summary>
        static void PushProfileUpdate(params string[] fields)
        {
            PushMessage(new Dictionary<string, object>
            {
                { "@class", ".ScriptMessage" },
                { "data", new Dictionary<string, object> { { "msgType", "ProfileUpdated" }, { "profileData", fields.ToDictionary(f => f, f => Profile[f]) } } }
            });
        }

        /// <summary>"cr" makes a clan led by the player, with the seed's members, for the creation cost; "ed" changes
        /// the player's clan. Either keeps the name, description, emblem, trophy minimum and privacy as sent.</summary>
        static Dictionary<string, object> UpsertClan(Dictionary<string, object> a)
        {
            Dictionary<string, object> clan = OwnClan();
            string playerId = (string)Field("playerId");
            if ((string)Value(a, "commandType") == "cr")
            {
                int cost = Int(Table("GlobalVariables").First(r => Equals(r["uniqueID"], "clanCreationCost"))["Value"]);
                if (Currency(2) < cost)
                {
                    return Error("currency2", "NOT_ENOUGH");
                }
                SetCurrency(2, Currency(2) - cost);
                PushProfileUpdate("hardCurrency");
                clan = ReadObject(GSJson.Write(Value(ClanSeed, "newClan") ?? new Dictionary<string, object>(), false));
                List<object> members = new List<object> { playerId };
                members.AddRange(Value(clan, "members") as List<object> ?? new List<object>());
                clan["clanID"] = "cl_" + Guid.NewGuid().ToString("N").Substring(0, 12);
                clan["ownerID"] = playerId;
                clan["members"] = members;
                clan["news"] = new List<object>();
                clan["clanRoles"] = new Dictionary<string, object> { { "idList", new List<object> { new List<object> { playerId }, new List<object>(), new List<object>(), new List<object>() } } };
            }
            else if (clan == null)
            {
                return Error("clan", "NOT_IN_CLAN");
            }
            clan["clanName"] = Value(a, "clanName");
            clan["clanDescription"] = Value(a, "clanDesc");
            clan["emblemID"] = Convert.ToInt32(Value(a, "emblemID"));
            clan["minTrophies"] = Convert.ToInt32(Value(a, "minTrophies"));
            clan["isPrivate"] = Convert.ToInt32(Value(a, "isPrivate")) != 0;
            return SetClan(clan);
        }

        /// <summary>The player joins a seed clan: the clan as the seed holds it, with the player as a member.</summary>
        static Dictionary<string, object> JoinClan(Dictionary<string, object> a)
        {
            Dictionary<string, object> seedClan = SeedClans().FirstOrDefault(c => Equals(c["clanID"], Value(a, "clanID")));
            if (seedClan == null)
            {
                return Error("clanID", "NOT_FOUND");
            }
            Dictionary<string, object> clan = ReadObject(GSJson.Write(seedClan, false));
            ((List<object>)clan["members"]).Add(Field("playerId"));
            return SetClan(clan);
        }

        static Dictionary<string, object> ClanMembers(Dictionary<string, object> a)
        {
            Dictionary<string, object> clan = FindClan(Value(a, "clanID") as string);
            List<object> members = new List<object>();
            foreach (string id in clan == null ? new List<object>() : (List<object>)clan["members"])
            {
                Dictionary<string, object> player = Player(id) ?? new Dictionary<string, object>();
                members.Add(new Dictionary<string, object>
                {
                    { "playerId", id }, { "username", Value(player, "username") }, { "trophies", Value(player, "trophies") ?? 0 },
                    { "xp", Value(player, "xp") ?? 0 }, { "memberRank", RoleOf(clan, id) }, { "lastSeen", Value(player, "lastSeen") }
                });
            }
            return Script("result", new Dictionary<string, object> { { "members", members } });
        }

        /// <summary>Keeps the message in the clan's news and sends it to the clan's chat.</summary>
        static Dictionary<string, object> PostChatMessage(Dictionary<string, object> a)
        {
            if (OwnClan() == null)
            {
                return Error("clan", "NOT_IN_CLAN");
            }
            Dictionary<string, object> entry = AddNews(OwnClan(), PlayerName, (string)Value(a, "msg"));
            PushMessage(new Dictionary<string, object>
            {
                { "@class", ".TeamChatMessage" }, { "chatMessageId", entry["id"] }, { "who", entry["header"] }, { "message", entry["body"] }
            });
            return Script("result", new Dictionary<string, object>());
        }

        /// <summary>Posts the player's card request in the clan's news, for the seed's amount, and keeps its time in
        /// the player's profile.</summary>
        static Dictionary<string, object> PostClanGiftRequest(Dictionary<string, object> a)
        {
            if (OwnClan() == null)
            {
                return Error("clan", "NOT_IN_CLAN");
            }
            Dictionary<string, object> request = new Dictionary<string, object>
            {
                { "type", "ClanCardGift" }, { "requestID", Guid.NewGuid().ToString("N") }, { "itemID", Value(a, "itemID") },
                { "ownerID", Field("playerId") }, { "ownerName", PlayerName }, { "maxAmount", Value(ClanSeed, "giftRequestAmount") ?? 0 },
                { "currentAmount", 0 }, { "senders", new List<object>() }, { "active", true }
            };
            AddNews(OwnClan(), PlayerName, GSJson.Write(request, false));
            Profile["lastClanGiftRequestTime"] = Now;
            return Script("result", new Dictionary<string, object>());
        }

        /// <summary>Gives the cards sent to the member's open request: the request counts them and the player's
        /// collection loses them, which a profile message tells the client.</summary>
        static Dictionary<string, object> SendClanGift(Dictionary<string, object> a)
        {
            string itemId = (string)Value(a, "itemID");
            int amount = Convert.ToInt32(Value(a, "amountToDonate"));
            foreach (Dictionary<string, object> entry in OwnClan() == null ? new List<object>() : (List<object>)OwnClan()["news"])
            {
                Dictionary<string, object> request = ((string)entry["body"]).StartsWith("{") ? ReadObject((string)entry["body"]) : null;
                if (request != null && Equals(Value(request, "type"), "ClanCardGift") && Equals(request["ownerID"], Value(a, "receiverID"))
                    && Equals(request["itemID"], itemId) && true.Equals(Value(request, "active")))
                {
                    request["currentAmount"] = Convert.ToInt32(request["currentAmount"]) + amount;
                    List<object> senders = (List<object>)request["senders"];
                    senders.AddRange(Enumerable.Repeat<object>(Field("playerId"), amount));
                    entry["body"] = GSJson.Write(request, false);
                    Dictionary<string, object> cards = (Dictionary<string, object>)Profile["cardCollection"];
                    Dictionary<string, object> card = (Dictionary<string, object>)cards[itemId];
                    card["owned"] = Convert.ToInt32(card["owned"]) - amount;
                    PushMessage(new Dictionary<string, object>
                    {
                        { "@class", ".ScriptMessage" },
                        { "data", new Dictionary<string, object> { { "msgType", "ProfileUpdated" }, { "profileData", new Dictionary<string, object> { { "cardCollection", cards } } } } }
                    });
                    return Script("result", new Dictionary<string, object>());
                }
            }
            return Error("receiverID", "NO_OPEN_REQUEST");
        }

        /// <summary>Takes the member out of the player's clan and tells the clan's news.</summary>
        static Dictionary<string, object> KickClanMember(Dictionary<string, object> a)
        {
            Dictionary<string, object> clan = OwnClan();
            string playerId = (string)Value(a, "playerID");
            if (clan == null || !((List<object>)clan["members"]).Remove(playerId))
            {
                return Error("playerID", "NOT_A_MEMBER");
            }
            RoleLists(clan).ForEach(l => l.Remove(playerId));
            string name = (string)Value(Player(playerId) ?? new Dictionary<string, object>(), "username");
            AddNews(clan, "", GSJson.Write(new Dictionary<string, object> { { "type", "KickClanMember" }, { "ownerID", playerId }, { "ownerName", name } }, false));
            return Script("result", new Dictionary<string, object>());
        }

        /// <summary>Moves the member one role up (promoting) or down, as sent; a new leader takes the clan over
        /// and the old leader becomes a co-leader. The clan's news tells of it.</summary>
        static Dictionary<string, object> PromoteClanMember(Dictionary<string, object> a)
        {
            Dictionary<string, object> clan = OwnClan();
            string playerId = (string)Value(a, "playerID");
            if (clan == null || !((List<object>)clan["members"]).Contains(playerId))
            {
                return Error("playerID", "NOT_A_MEMBER");
            }
            bool promoting = (string)Value(a, "isPromoting") == "1";
            List<List<object>> lists = RoleLists(clan);
            int role = Math.Max(0, Math.Min(3, RoleOf(clan, playerId) + (promoting ? -1 : 1)));
            lists.ForEach(l => l.Remove(playerId));
            if (role == 0)
            {
                lists[1].AddRange(lists[0]);
                lists[0].Clear();
                clan["ownerID"] = playerId;
            }
            if (role < 3)
            {
                lists[role].Add(playerId);
            }
            Dictionary<string, object> news = new Dictionary<string, object>
            {
                { "type", "ClanRoleUpdated" }, { "playerID", playerId }, { "playerName", Value(Player(playerId) ?? new Dictionary<string, object>(), "username") },
                { "newRole", role }, { "isPromoted", promoting }, { "clanData", new Dictionary<string, object> { { "clanRoles", clan["clanRoles"] } } }
            };
            AddNews(clan, "", GSJson.Write(news, false));
            return Script("result", new Dictionary<string, object>());
        }

        /// <summary>A player's profile by id or name: the player's own, or a seed player's, with the clan the
        /// player is in and the player's role there.</summary>
        static Dictionary<string, object> PlayerProfile(Dictionary<string, object> a)
        {
            string lookup = (string)Value(a, "lookupName");
            IEnumerable<string> ids = new[] { (string)Field("playerId") }.Concat(((Dictionary<string, object>)Value(ClanSeed, "players") ?? new Dictionary<string, object>()).Keys);
            string id = (string)Value(a, "searchMethod") == "1" ? ids.FirstOrDefault(i => Equals(Value(Player(i), "username"), lookup)) : ids.FirstOrDefault(i => i == lookup);
            if (id == null)
            {
                return Script("ERROR_MSG", "Player not found.");
            }
            Dictionary<string, object> profile = new Dictionary<string, object>(Player(id));
            Dictionary<string, object> clan = new[] { OwnClan() }.Concat(SeedClans()).FirstOrDefault(c => c != null && ((List<object>)c["members"]).Contains(id));
            profile["clanID"] = clan == null ? "" : clan["clanID"];
            Dictionary<string, object> answer = Script("profile", profile);
            Dictionary<string, object> scriptData = (Dictionary<string, object>)answer["scriptData"];
            scriptData["isLocalProfile"] = id == (string)Field("playerId");
            scriptData["clanInfo"] = clan == null ? null : new Dictionary<string, object>
            {
                { "ClanName", clan["clanName"] }, { "ClanEmblemId", clan["emblemID"] }, { "MemberRank", RoleOf(clan, id) }
            };
            return answer;
        }
    }
}
