// Stand-in for the game's GameSparks server (outside service): the match events. Before a match the server
// answers the player's trophies from the record, and the box the next multiplayer win brings: the player's
// arena's boxes of the luckyBoxData table in turn, one per multiplayer match the record counts as played. The
// win then puts that box, locked, in the first empty slot of the record's box inventory (none when all are full).
// A match result changes the record's trophies by one rule: a draw changes nothing; a win earns 20 and 5 per
// tower taken, a loss costs 20 less 5 per tower taken, and either moves by one for every 20 trophies the enemy
// has over the player (a win earns more, a loss costs less), by at least 1; the total never falls below 0.
// The leaderboard keeps the trophies the client posts. The NPC to play comes from the seed's answers, as the
// server's choice.
// A saved replay keeps what the client sends, with the player's side from the record (a challenge match's with
// the challenge, wins and lost lives of the record's challenge its result was posted to); the player's replays
// and a shared one are answered from the record's "replays".
using System;
using System.Collections.Generic;
using System.Globalization;
using GameSparks.Core;

namespace GameSparks
{
    public static partial class GameSparksStandInService
    {
        static partial void AddMatchHandlers()
        {
            EventHandlers["CC_PreMatchTrophyUpdate_V2"] = a => Script("newTrophyCount", Int(Value(Profile, "trophies")));
            EventHandlers["CC_GetNextMultiplayerBoxInfo"] = NextMultiplayerBox;
            EventHandlers["CC_CollectMultiplayerLuckyBox"] = CollectMultiplayerBox;
            EventHandlers["CC_UpdateMatchResult_V2"] = UpdateMatchResult;
            EventHandlers["CC_UpdateLeaderboardScore"] = a =>
            {
                Record["leaderboardTrophies"] = Value(a, "trophies");
                return Script("result", new Dictionary<string, object> { { "trophies", Value(a, "trophies") } });
            };
            EventHandlers["CC_SaveReplayForPlayer"] = SaveReplay;
            EventHandlers["CC_GetReplayWithId"] = a => FindReplay(Value(a, "replayId") as string) is Dictionary<string, object> replay ? Script("ReplayInfo", replay) : Error("replayId", "NOT_FOUND");
            EventHandlers["CC_ShareReplay"] = ShareReplay;
        }

        static Dictionary<string, object> NextMultiplayerBox(Dictionary<string, object> a)
        {
            List<Dictionary<string, object>> boxes = Table("luckyBoxData").FindAll(r => Int(r["arenaLevel"]) == Int(Value(Profile, "arenaLevel")));
            if (boxes.Count == 0)
            {
                return Error("boxId", "NO_BOX");
            }
            Record["nextMultiplayerBox"] = boxes[Int(Collected("numMultiplayerMatchesPlayed")) % boxes.Count]["uniqueID"];
            return Script("boxId", Record["nextMultiplayerBox"]);
        }

        static object Collected(string key)
        {
            Dictionary<string, object> collected = Field("playerDataCollection") as Dictionary<string, object>;
            return collected == null ? null : Value(collected, key);
        }

        static Dictionary<string, object> CollectMultiplayerBox(Dictionary<string, object> a)
        {
            List<object> inventory = Value(Profile, "luckyBoxInventory") as List<object> ?? new List<object>();
            int slot = inventory.FindIndex(box => box == null);
            if (slot < 0 || Field("nextMultiplayerBox") == null)
            {
                return Script("type", "none");
            }
            inventory[slot] = new Dictionary<string, object>
            {
                { "luckyBoxID", Field("nextMultiplayerBox") }, { "unlockTimeRaw", "" }, { "bUnlockStarted", false },
                { "arenaCollectedIn", Int(Value(Profile, "arenaLevel")) }, { "winStreakWhenCollected", Int(Collected("numCurrentMatchesWonInStreak")) }
            };
            Dictionary<string, object> answer = Script("type", "lockedLB");
            ((Dictionary<string, object>)answer["scriptData"])["reward"] = inventory[slot];
            ((Dictionary<string, object>)answer["scriptData"])["slot"] = slot;
            return answer;
        }

        /// <summary>The trophy change by the rule above, kept in the record's profile.</summary>
        static Dictionary<string, object> UpdateMatchResult(Dictionary<string, object> a)
        {
            int trophies = Int(Value(Profile, "trophies"));
            int win = Int(Value(a, "win"));
            int towers = Int(Value(a, "towers"));
            int edge = (Int(Value(a, "enemyTrophies")) - trophies) / 20;
            int earned = win == 1 ? Math.Max(1, 20 + 5 * towers + edge) : win == 0 ? -Math.Min(trophies, Math.Max(1, 20 - 5 * towers - edge)) : 0;
            Profile["trophies"] = trophies + earned;
            return Script("result", new Dictionary<string, object> { { "totalTrophies", trophies + earned }, { "earnedTrophies", earned } });
        }

        /// <summary>Keeps the replay as sent (the JSON texts under the names the client reads back, the numbers as
        /// numbers), with the player's name, hand and cards from the record; a sent overrideId replaces that replay.</summary>
        static Dictionary<string, object> SaveReplay(Dictionary<string, object> a)
        {
            Dictionary<string, object> replay = new Dictionary<string, object>(a);
            replay.Remove("eventKey");
            replay["replayData"] = a["replayAsJSON"];
            replay["enemyHand"] = a["enemyHandAsJSON"];
            replay["enemyCardCollection"] = a["enemyCardCollectionAsJSON"];
            foreach (string key in new[] { "enemyTrophies", "enemyLevel", "playerLevel", "usedSeed", "arenaLevel", "playerTrophyChange", "playerTrophiesBeforeGame" })
            {
                replay[key] = double.Parse((string)a[key], CultureInfo.InvariantCulture);
            }
            replay["playerTrophies"] = replay["playerTrophiesBeforeGame"];
            replay["playerName"] = PlayerName;
            replay["playerHand"] = GSJson.Write(((List<object>)Profile["hands"])[Convert.ToInt32(Profile["currentHand"])], false);
            replay["playerCardCollection"] = GSJson.Write(Profile["cardCollection"], false);
            Dictionary<string, object> clan = OwnClan();
            replay["playerClanName"] = clan == null ? "" : clan["clanName"];
            replay["playerClanEmblemId"] = clan == null ? "0" : Convert.ToString(clan["emblemID"], CultureInfo.InvariantCulture);
            // A challenge match's replay names the challenge its result was posted to, with its wins and lost lives.
            Dictionary<string, object> challenge = Equals(Value(a, "matchType"), "Challenge") ? Field("lastChallenge") as Dictionary<string, object> : null;
            replay["playerChallengeWins"] = challenge == null ? 0.0 : Convert.ToDouble(challenge["matchesWon"]);
            replay["playerChallengeLosses"] = challenge == null ? 0.0 : Convert.ToDouble(Value(StoreTableRow("ChallengeEventData", "uniqueID", challenge["challengeEventID"]), "maxLives")) - Convert.ToDouble(challenge["remainingLives"]);
            replay["playerParticipatedChallengeId"] = challenge == null ? "" : challenge["challengeEventID"];
            replay["datePlayed"] = (double)DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            string overrideId = Value(a, "overrideId") as string;
            replay["replayId"] = string.IsNullOrEmpty(overrideId) ? Guid.NewGuid().ToString("N") : overrideId;
            List<object> replays = List("replays");
            replays.RemoveAll(r => Equals(((Dictionary<string, object>)r)["replayId"], replay["replayId"]));
            replays.Add(replay);
            Record["replays"] = replays;
            return Script("replayId", replay["replayId"]);
        }

        static Dictionary<string, object> FindReplay(string replayId)
        {
            return (Dictionary<string, object>)List("replays").Find(r => Equals(((Dictionary<string, object>)r)["replayId"], replayId));
        }

        /// <summary>Posts the replay with the player's message in the player's clan news and sends it to the clan's
        /// chat, as a chat message is (the chat's message has an id of its own).</summary>
        static Dictionary<string, object> ShareReplay(Dictionary<string, object> a)
        {
            Dictionary<string, object> replay = FindReplay(Value(a, "replayId") as string);
            Dictionary<string, object> clan = OwnClan();
            if (replay == null || clan == null)
            {
                return Error("replay", replay == null ? "NOT_FOUND" : "NO_CLAN");
            }
            Dictionary<string, object> entry = AddNews(clan, "", GSJson.Write(new Dictionary<string, object>
            {
                { "type", "ClanSharedReplayEntry" }, { "ownerID", Field("playerId") }, { "ownerName", PlayerName },
                { "playerName", replay["playerName"] }, { "enemyName", replay["enemyName"] },
                { "replayId", replay["replayId"] }, { "message", Value(a, "message") }
            }, false));
            PushMessage(new Dictionary<string, object>
            {
                { "@class", ".TeamChatMessage" }, { "chatMessageId", Guid.NewGuid().ToString("N") }, { "who", entry["header"] }, { "message", entry["body"] }
            });
            return Script(null, null);
        }
    }
}
