// Stand-in for the game's GameSparks server (outside service): the match events. A match result is answered
// from the record (the profile's trophies, which only the client's own upload changes); the leaderboard keeps
// the trophies the client posts. The NPC to play comes from the seed's answers, as the server's choice.
using System.Collections.Generic;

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
        }
    }
}
