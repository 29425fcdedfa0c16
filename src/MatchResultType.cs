/// <summary>
/// Outcome of a match for the local player. The backend receives it as the int "win", so a loss
/// is 0 and a win 1.
/// </summary>
public enum MatchResultType
{
    Lose,
    Win,
    Draw,
    EnemyLeftMatch,
    Broken
}
