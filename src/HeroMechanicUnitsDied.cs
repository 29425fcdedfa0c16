//  <Summary>Hero that fills up on own units dying.</Summary>
public class HeroMechanicUnitsDied : HeroMechanicBase
{
    public override void Setup(Player player, string commanderId)
    {
        base.Setup(player, commanderId);
        TargetPlayer.OnOwnUnitDied  += HandleUnitDied;
    }

    private void HandleUnitDied(Player player)
    {
        // Each own unit death adds one generation-speed step, regardless of the unit.
        FillupHeroEnergie(FillUpType.ByGenSpeed);
    }
}
