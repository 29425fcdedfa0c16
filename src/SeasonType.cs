/// <summary>
/// Two lowercase values, player and season, numbered 0 and 1.
/// </summary>
public enum SeasonType
{
    player,
    season
}
