/// <summary>
/// A win or overtime rule of a match; the two reference values come from its
/// MatchConditionDefinition.
/// </summary>
public interface IMatchCondition
{
    bool CheckIfFullfilled(Player player1, Player player2, int refValue1, int refValue2);
}
