/*
 * Starts at 2 points and subtracts one for each enemy base entity with id "ud_0_02", while a
 * destroyed enemy base overrides this with the base rule's 3.
 */
using UnityEngine;
using Warzone;

public class BPCalc_DestroyedTowers : BPCalc_Base
{
	public override int CalculateBattlePointsForPlayer(PlayerSlot slot)
    {
        Player player = GetPlayerForSlot (Player.GetEnemySlotForSlot(slot));
		int battlePoints = base.CalculateBattlePointsForPlayer (slot);

        if (battlePoints == 0) 
        {
            // For example, one such enemy entity left gives 1 point and none left gives 2.
            battlePoints = 2;

            foreach (Entity entity in player.BaseEntitites) 
            {
                if (entity.EntityId == "ud_0_02") 
                {
                    battlePoints--;
                }
            }
        }

        return battlePoints;
    }
}
