/*
 * Holds a match's outcome, battle points and trophy adjustment. Result stays Draw unless it is
 * set.
 */
using UnityEngine;
using SimpleJSON;
using GameSparks.Api.Requests;

public class MatchResult
{
    public bool PlayerWon;
    public MatchResultType Result = MatchResultType.Draw;
    public int LocalPlayerBattlePoints;
    public int OtherPlayerBattlePoints;
    public int AdjustedPlayerTrophies;
    public bool CalculatedPlayerTrophyChange;

    public string SerializeBattlePoints()
    {
        // Joins local then opponent points with a colon, for example 3 and 1 become "3:1".
        return LocalPlayerBattlePoints + ":" + OtherPlayerBattlePoints;
    }
}
