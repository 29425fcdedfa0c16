//  <Summary>Hero that fills up on energy gained.</Summary>
public class HeroMechanicRessourceCollected : HeroMechanicBase
{
    public override void Setup(Player player, string commanderId)
    {
        base.Setup(player, commanderId);
        TargetPlayer.OnEnergyFilledUp   += HandlePlayerGainedEnergy;
    }

    /// <summary>
    /// Overridden to do nothing, so the base stat-mod boost is never applied; energy comes only
    /// from collected amounts.
    /// </summary>
    public override void IncreaseHeroEnergie() {  }

    private void HandlePlayerGainedEnergy(float energyGained)
    {
        // The energy gained is passed on unchanged.
        FillupHeroEnergie(FillUpType.ByRelativeAmount, energyGained);
    }
}
