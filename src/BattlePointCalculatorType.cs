/// <summary>
/// Which rule counts a player's battle points (BattlePointHandler picks the calculator by it).
/// </summary>
public enum BattlePointCalculatorType
{
    ConqueredEntities,
    DestroyedTowers
}
