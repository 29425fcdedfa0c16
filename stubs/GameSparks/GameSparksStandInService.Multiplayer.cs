// Stand-in for the game's GameSparks server (outside service): the challenge and clan friendly-battle events.
// Rules kept from the game's tables: a challenge is joined from its row in the challenge table (the table the
// client has too): free while the record's "freeChallenges" holds it, else for the row's hard-currency cost; a
// match result counts as the client sends it (a match not won takes a life), and its challenge is kept as the
// record's "lastChallenge", which the match's replay names. When the challenge ends, the crate its wins have
// reached (the row's "rewards", one per win count) is mailed to the player's inbox as a reward of the reward
// table, as is the row's "oneTimeReward" once its wins reach "oneTimeRewardAtWin" while the record's
// "oneTimeRewardChallenges" holds it. The balances (CC_GetCurrencies) are the record's. A friendly battle is kept
// in the record's "friendlyBattle" as requested, accepted, cancelled or finished; its request, and its cancel,
// stand in the clan's news as the client reads them (a ClanFriendlyBattleRequest entry) and reach the clan's chat.
using System;
using System.Collections.Generic;
using GameSparks.Core;

namespace GameSparks
{
    public static partial class GameSparksStandInService
    {
        static partial void AddMultiplayerHandlers()
        {
            EventHandlers["CC_GetMyChallenges"] = a => Script("result", new Dictionary<string, object>
            {
                { "myChallenge", Field("myChallenge") },
                { "freeChallenges", List("freeChallenges") },
                { "oneTimeRewardChallenges", List("oneTimeRewardChallenges") }
            });
            EventHandlers["CC_JoinChallenge"] = JoinChallenge;
            EventHandlers["CC_GetCurrencies"] = a => Script("result", new Dictionary<string, object>
            {
                { "currencies", new Dictionary<string, object>
                {
                    { "sc", Value(Profile, "softCurrency") ?? Field("currency1") ?? 0 }, { "hc", Value(Profile, "hardCurrency") ?? Field("currency2") ?? 0 },
                    { "xp", Value(Profile, "xp") ?? 0 }, { "trophies", Value(Profile, "trophies") ?? 0 }
                } }
            });
            EventHandlers["CC_UpdateChallengeMatchResult"] = UpdateChallengeMatchResult;
            EventHandlers["CC_RequestClanFriendlyBattle"] = RequestFriendlyBattle;
            EventHandlers["CC_AcceptFriendlyBattleRequest"] = AcceptFriendlyBattle;
            EventHandlers["CC_CancelFriendlyBattle"] = a => EndFriendlyBattle(a, "cancelled");
            EventHandlers["CC_FinishFriendlyBattle"] = a => EndFriendlyBattle(a, "finished");
        }

        /// <summary>Joins the challenge of the table row: the free entry is used up, or the row's cost is spent.</summary>
        static Dictionary<string, object> JoinChallenge(Dictionary<string, object> attributes)
        {
            string id = Value(attributes, "challengeUniqueID") as string;
            Dictionary<string, object> row = StoreTableRow("ChallengeEventData", "uniqueID", id);
            if (row == null)
            {
                return Error("challengeUniqueID", "UNKNOWN");
            }
            List<object> free = List("freeChallenges");
            if (!free.Remove(id))
            {
                int cost = Convert.ToInt32(Value(row, "entryCostHC"));
                if (Convert.ToInt32(Value(Profile, "hardCurrency") ?? Field("currency2") ?? 0) < cost)
                {
                    return Error("currency2", "INSUFFICIENT_FUNDS");
                }
                StoreAddCurrency(0, -cost);
            }
            Record["freeChallenges"] = free;
            Record["myChallenge"] = new Dictionary<string, object>
            {
                { "challengeEventID", id },
                { "challengeInstanceID", "ci_" + Guid.NewGuid().ToString("N").Substring(0, 12) },
                { "remainingLives", Value(row, "maxLives") },
                { "matchesWon", 0 }
            };
            return Script(null, null);
        }

        /// <summary>A win (1) counts a win; a loss (0) or a draw (2), a match not won, takes a life; the challenge ends out of lives or at its wins.</summary>
        static Dictionary<string, object> UpdateChallengeMatchResult(Dictionary<string, object> attributes)
        {
            Dictionary<string, object> challenge = Field("myChallenge") as Dictionary<string, object>;
            if (challenge == null || !Equals(challenge["challengeInstanceID"], Value(attributes, "challengeInstanceID")))
            {
                return Error("challengeInstanceID", "NOT_JOINED");
            }
            int win = Convert.ToInt32(Value(attributes, "win"));
            int won = Convert.ToInt32(challenge["matchesWon"]) + (win == 1 ? 1 : 0);
            int lives = Convert.ToInt32(challenge["remainingLives"]) - (win == 0 || win == 2 ? 1 : 0);
            challenge["matchesWon"] = won;
            challenge["remainingLives"] = lives;
            Record["lastChallenge"] = challenge;
            Dictionary<string, object> row = StoreTableRow("ChallengeEventData", "uniqueID", challenge["challengeEventID"]);
            bool ended = lives <= 0 || won >= Convert.ToInt32(Value(row, "maxWins"));
            List<object> oneTime = List("oneTimeRewardChallenges");
            if (won >= Convert.ToInt32(Value(row, "oneTimeRewardAtWin")) && oneTime.Remove(row["uniqueID"]))
            {
                Record["oneTimeRewardChallenges"] = oneTime;
                MailReward(row, Value(row, "oneTimeReward"));
            }
            if (ended)
            {
                string[] rewards = ((string)Value(row, "rewards")).Split(':');
                MailReward(row, rewards[Math.Min(won, rewards.Length - 1)]);
                Record.Remove("myChallenge");
            }
            return Script("result", new Dictionary<string, object> { { "ended", ended } });
        }

        /// <summary>Puts a reward of the reward table in the player's inbox, as a mail titled with the challenge's name.</summary>
        static void MailReward(Dictionary<string, object> challenge, object rewardId)
        {
            List<object> inbox = List("inbox");
            inbox.Add(new Dictionary<string, object>
            {
                { "_id", new Dictionary<string, object> { { "$oid", Guid.NewGuid().ToString("N").Substring(0, 24) } } },
                { "title", Value(StoreTableRow("StringTable", "uniqueID", challenge["name"]), "en") }, { "message", "" },
                { "registerTime", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() }, { "mailType", "item" }, { "rewardID", rewardId },
                { "arenaLevel", Convert.ToString(Value(Profile, "arenaLevel")) }, { "read", false }, { "claimed", false }, { "deleted", false }
            });
            Record["inbox"] = inbox;
        }

        /// <summary>A new battle on the map sent; its request stands in the player's clan news, waiting for a clan mate.</summary>
        static Dictionary<string, object> RequestFriendlyBattle(Dictionary<string, object> attributes)
        {
            string battleId = "fb_" + Guid.NewGuid().ToString("N").Substring(0, 12);
            if (OwnClan() != null)
            {
                FriendlyBattleNews(AddNews(OwnClan(), PlayerName, GSJson.Write(new Dictionary<string, object>
                {
                    { "type", "ClanFriendlyBattleRequest" }, { "uniqueId", battleId }, { "ownerID", Field("playerId") }, { "ownerName", PlayerName },
                    { "selectedMap", Value(attributes, "selectedMap") }, { "friendlyBattleStatus", 0 }, { "active", true }
                }, false)));
            }
            return FriendlyBattle(battleId, Value(attributes, "selectedMap"), "requested");
        }

        /// <summary>Sends a friendly battle's news entry to the clan's chat, under an id of its own (each state is a new message).</summary>
        static void FriendlyBattleNews(Dictionary<string, object> entry)
        {
            PushMessage(new Dictionary<string, object>
            {
                { "@class", ".TeamChatMessage" }, { "chatMessageId", Guid.NewGuid().ToString("N") }, { "who", entry["header"] }, { "message", entry["body"] }
            });
        }

        /// <summary>The clan news entry of the battle's request, and its body; null where the player's clan holds none.</summary>
        static Dictionary<string, object> FriendlyBattleRequest(object battleId, out Dictionary<string, object> body)
        {
            foreach (Dictionary<string, object> entry in OwnClan() == null ? new List<object>() : (List<object>)OwnClan()["news"])
            {
                string text = entry["body"] as string;
                body = text != null && text.StartsWith("{") ? ReadObject(text) : null;
                if (body != null && Equals(Value(body, "type"), "ClanFriendlyBattleRequest") && Equals(Value(body, "uniqueId"), battleId))
                {
                    return entry;
                }
            }
            body = null;
            return null;
        }

        static Dictionary<string, object> FriendlyBattle(string battleId, object selectedMap, string status)
        {
            Record["friendlyBattle"] = new Dictionary<string, object> { { "battleId", battleId }, { "selectedMap", selectedMap }, { "status", status } };
            return new Dictionary<string, object>
            {
                { "scriptData", new Dictionary<string, object> { { "battleId", battleId }, { "selectedMap", selectedMap } } }
            };
        }

        /// <summary>Accepts a clan mate's request in the clan's news: its battle and map, as the request holds them.</summary>
        static Dictionary<string, object> AcceptFriendlyBattle(Dictionary<string, object> attributes)
        {
            string battleId = Value(attributes, "battleId") as string;
            Dictionary<string, object> body;
            if (FriendlyBattleRequest(battleId, out body) != null)
            {
                return FriendlyBattle(battleId, Value(body, "selectedMap"), "accepted");
            }
            return Script("ERROR_MSG", "No friendly battle with this id.");
        }

        static Dictionary<string, object> EndFriendlyBattle(Dictionary<string, object> attributes, string status)
        {
            Dictionary<string, object> battle = Field("friendlyBattle") as Dictionary<string, object>;
            if (battle == null || !Equals(battle["battleId"], Value(attributes, "battleId")))
            {
                return Script("ERROR_MSG", "No friendly battle with this id.");
            }
            battle["status"] = status;
            Dictionary<string, object> body;
            Dictionary<string, object> entry = FriendlyBattleRequest(battle["battleId"], out body);
            if (entry != null && status == "cancelled")
            {
                // FriendBattleStatus.Cancelled: the request is no longer open.
                body["friendlyBattleStatus"] = 3;
                body["active"] = false;
                entry["body"] = GSJson.Write(body, false);
                FriendlyBattleNews(entry);
            }
            if (Value(attributes, "battlePointsPerPlayer") != null)
            {
                battle["battlePointsPerPlayer"] = ReadObject((string)Value(attributes, "battlePointsPerPlayer"));
            }
            return Script(null, null);
        }
    }
}
