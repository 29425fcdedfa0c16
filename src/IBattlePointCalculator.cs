/// <summary>
/// Counts the battle points a player holds at this moment.
/// </summary>
public interface IBattlePointCalculator
{
    int CalculateBattlePointsForPlayer(PlayerSlot slot);
}
