/*
 * Fills hero energy from the player's attack damage and killing blows. Damage is squared and
 * multiplied by the burst count before it is passed on as a relative amount.
 */
using System;
using UnityEngine;

//  <Summary>Hero that fills up on damage dealt.</Summary>
public class HeroMechanicDamageDone : HeroMechanicBase
{
    public override void Setup(Player player, string commanderId)
    {
        base.Setup(player, commanderId);
        TargetPlayer.OnAttackDamageDealt += HandleDamageDone;
        TargetPlayer.OnUnitDealingDeathDamage += HandleDeathDamageDealt;
    }

    private void HandleDeathDamageDealt(Entity ignoredEntity, float dmgValue)
    {
        // A killing blow counts as a single hit.
        RegisterDamageDealt(dmgValue, 1);
    }

    private void HandleDamageDone(Entity iDontCare, Entity iAlsoDontCare,
        float notEnoughDamage, WeaponConfig weaponConf)
    {
        RegisterDamageDealt(weaponConf.WeaponEffectDefinition.EffectValue, weaponConf.BurstCount);
    }

    private void RegisterDamageDealt(float dmgVal, int burstCount)
    {
        const double powerFactor        = 2;
        // For example, 10 damage with a burst of 3 gives 10² * 3 = 300.
        float dmgFactor                 = (float)Math.Pow(dmgVal, powerFactor);
        float dmgVal2                   = dmgFactor * burstCount;
        FillupHeroEnergie(FillUpType.ByRelativeAmount, dmgVal2);
    }
}
