// Stand-in for the game's GameSparks server (outside service): the challenge and clan friendly-battle events.
// A challenge is joined from its row in the challenge table (the table the client has too): free while the
// record's "freeChallenges" holds it, else for the row's hard-currency cost; a match result counts as the
// client sends it (a match not won takes a life). A friendly battle is kept in the record's "friendlyBattle"
// as requested, accepted, cancelled or finished.
using System;
using System.Collections.Generic;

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
            EventHandlers["CC_UpdateChallengeMatchResult"] = UpdateChallengeMatchResult;
            EventHandlers["CC_RequestClanFriendlyBattle"] = a => FriendlyBattle("fb_" + Guid.NewGuid().ToString("N").Substring(0, 12), Value(a, "selectedMap"), "requested");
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
            Dictionary<string, object> row = StoreTableRow("ChallengeEventData", "uniqueID", challenge["challengeEventID"]);
            bool ended = lives <= 0 || won >= Convert.ToInt32(Value(row, "maxWins"));
            if (ended)
            {
                Record.Remove("myChallenge");
            }
            return Script("result", new Dictionary<string, object> { { "ended", ended } });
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
            foreach (Dictionary<string, object> entry in OwnClan() == null ? new List<object>() : (List<object>)OwnClan()["news"])
            {
                string text = entry["body"] as string;
                Dictionary<string, object> body = text != null && text.StartsWith("{") ? ReadObject(text) : null;
                if (body != null && Equals(Value(body, "uniqueId"), battleId))
                {
                    return FriendlyBattle(battleId, Value(body, "selectedMap"), "accepted");
                }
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
            if (Value(attributes, "battlePointsPerPlayer") != null)
            {
                battle["battlePointsPerPlayer"] = ReadObject((string)Value(attributes, "battlePointsPerPlayer"));
            }
            return Script(null, null);
        }
    }
}
