/*
 * Base battle point rule: a player earns 3 points once the enemy's base is destroyed and 0
 * otherwise, and subclasses build on this result.
 */
using UnityEngine;
using Warzone;

public class BPCalc_Base : IBattlePointCalculator
{
    public virtual int CalculateBattlePointsForPlayer(PlayerSlot slot)
    {
        Player targetPlayer = GetPlayerForSlot (Player.GetEnemySlotForSlot(slot));

        if (targetPlayer.BaseDestroyed) 
        {
            return 3;
        }
        return 0;
    }

    protected Player GetPlayerForSlot(PlayerSlot slot)
    {
        return Level.Instance.GetPlayerForSlot (slot);
    }
}
