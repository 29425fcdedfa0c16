/*
 * Turns the player's multi-hit attacks into hero energy by passing the summed damage of each such
 * hit to FillupHeroEnergie.
 */
using System.Collections.Generic;

public class HeroMechanicAreaOfEffectDmgDealt : HeroMechanicBase
{
    public override void Setup(Player player, string commanderId)
    {
        base.Setup(player, commanderId);

        TargetPlayer.OnEntityHitMultipleEntities += HandleDamageDone;
    }

    /// <summary>
    /// For damages [10, 25, 5] the sum is 40; an empty list fills by 0.
    /// </summary>
    void HandleDamageDone(List<float> damagesInfo)
    {
        var damageCounter = damagesInfo.Count;
        var multipliedDamage = 0f;
        damagesInfo.ForEach((float x) =>
        {
            multipliedDamage += x;
            
        });

        FillupHeroEnergie(FillUpType.ByRelativeAmount, multipliedDamage);
    }
}
