// Stand-in for the game's GameSparks server (outside service): the match events. A match result is answered
// from the record (the profile's trophies, which only the client's own upload changes); the leaderboard keeps
// the trophies the client posts. The NPC to play comes from the seed's answers, as the server's choice.
// A saved replay keeps what the client sends, with the player's side from the record; the player's replays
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
            EventHandlers["CC_UpdateMatchResult_V2"] = a => Script("result", new Dictionary<string, object>
            {
                { "totalTrophies", Value((Dictionary<string, object>)Field("custom"), "trophies") ?? 0 },
                { "earnedTrophies", 0 }
            });
            EventHandlers["CC_UpdateLeaderboardScore"] = a =>
            {
                Record["leaderboardTrophies"] = Value(a, "trophies");
                return Script("result", new Dictionary<string, object> { { "trophies", Value(a, "trophies") } });
            };
            EventHandlers["CC_SaveReplayForPlayer"] = SaveReplay;
            EventHandlers["CC_GetReplayWithId"] = a => FindReplay(Value(a, "replayId") as string) is Dictionary<string, object> replay ? Script("ReplayInfo", replay) : Error("replayId", "NOT_FOUND");
            EventHandlers["CC_ShareReplay"] = ShareReplay;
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
            replay["playerChallengeWins"] = 0.0;
            replay["playerChallengeLosses"] = 0.0;
            replay["playerParticipatedChallengeId"] = "";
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
