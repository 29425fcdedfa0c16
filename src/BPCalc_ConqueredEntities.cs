/*
 * Extends the base rule so that, while the enemy base still stands, a player gets one point for
 * each of their own base entities whose id is in a fixed list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Warzone;

public class BPCalc_ConqueredEntities : BPCalc_Base
{
    readonly List<string> ConquerableEntitieNames = new List<string> {"ud_7_01", "ud_7_02_1", "ud_7_02_2"};

    public override int CalculateBattlePointsForPlayer(PlayerSlot slot)
    {
        Player player = GetPlayerForSlot (slot);
        int battlePoints = base.CalculateBattlePointsForPlayer (slot);

        // Conquest counting is skipped once the base bonus of 3 applies, so the two scores never
        // add up.
        if (battlePoints == 0) 
        {
            foreach (Entity entity in player.BaseEntitites) 
            {
                if (ConquerableEntitieNames.Contains (entity.EntityId)) 
                {
                    battlePoints++;
                }
            }
        }

        return battlePoints;
    }
}
