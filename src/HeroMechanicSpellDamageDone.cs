//  <Summary>Hero that fills up on spell damage dealt.</Summary>
public class HeroMechanicSpellDamageDone : HeroMechanicBase
{
    public override void Setup(Player player, string commanderId)
    {
        base.Setup(player, commanderId);
        // Hooking is deferred until Level reports that the players exist, because the handler
        // needs the enemy player.
        Level.Instance.OnPlayersCreated += SetupOnPlayersCreated;
    }

    private void SetupOnPlayersCreated()
    {
        PlayerSlot enemySlot    = Player.GetEnemySlotForSlot(TargetPlayer.Slot);
        Player enemyPlayer      = Level.Instance.GetPlayerForSlot(enemySlot);
        // Listens to the enemy's units, so spell damage they take counts as this player's spell
        // damage dealt.
        enemyPlayer.OnUnitReceivedSpellDamage += HandleSpellDamageDone;
    }

    private void HandleSpellDamageDone(int damageAmount)
    {
        FillupHeroEnergie(FillUpType.ByRelativeAmount, damageAmount);
    }

    public override void Destroy()
    {
        // Removes only the Level subscription.
        Level.Instance.OnPlayersCreated -= SetupOnPlayersCreated;
    }
}
