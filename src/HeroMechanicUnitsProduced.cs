//  <Summary>Hero that fills up on own units produced.</Summary>
public class HeroMechanicUnitsProduced : HeroMechanicBase
{
    public override void Setup(Player player, string commanderId)
    {
        base.Setup(player, commanderId);
        TargetPlayer.OnEntitySpawnedByUnit  += HandleUnitProduced;
    }

    private void HandleUnitProduced()
    {
        // Each entity spawned by a unit adds one generation-speed step.
        FillupHeroEnergie(FillUpType.ByGenSpeed);
    }
}
