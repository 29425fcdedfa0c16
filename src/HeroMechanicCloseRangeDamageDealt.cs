//  <Summary>Hero that fills up on attack damage relative to the attack range.</Summary>
public class HeroMechanicCloseRangeDamageDealt : HeroMechanicBase
{
    public override void Setup(Player player, string commanderId)
    {
        base.Setup(player, commanderId);
        TargetPlayer.OnAttackDamageDealt += HandleDamageDone;
    }

    /// <summary>
    /// Only the weapon config is used. Fill is effect value divided by attack range, so 20 damage
    /// at range 4 gives 5, and at range 8 gives 2.5.
    /// </summary>
    private void HandleDamageDone(Entity iDontCare, Entity iAlsoDontCare, float notEnoughDamage, WeaponConfig weaponConf)
    {
        float dmgVal                = weaponConf.WeaponEffectDefinition.EffectValue;
        float relativeRangeFillup   = dmgVal / weaponConf.AttackRange.AsFloat();
        FillupHeroEnergie(FillUpType.ByRelativeAmount, relativeRangeFillup);
    }
}
