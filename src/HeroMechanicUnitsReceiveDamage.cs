//  <Summary>Hero that fills up on units receiving damage.</Summary>
public class HeroMechanicUnitsReceiveDamage : HeroMechanicBase
{
    public override void Setup(Player player, string commanderId)
    {
        base.Setup(player, commanderId);
        TargetPlayer.OnUnitDamaged += HandleUnitDamaged;
    }

    private void HandleUnitDamaged(Entity entityDamaged, float damageAmount,
        bool isSelfDamage)
    {
        // Damage a unit does to itself gives no energy.
        if (isSelfDamage)
        {
            return;
        }

        // Damage taken by buildings or spells counts 2.2 times, so 10 damage fills 22, while other
        // units pass 10 unchanged.
        if (entityDamaged.Model.EntityConfig.UnitType == UnitType.Building || entityDamaged.Model.EntityConfig.EntityType == EntityType.Spell)
        {
            const float multiplier  = 2.2f;
            float dmgValue          = damageAmount * multiplier;
            FillupHeroEnergie(FillUpType.ByRelativeAmount, dmgValue);
            return; // Can skip the rest
        }

        FillupHeroEnergie(FillUpType.ByRelativeAmount, damageAmount);
    }
}
