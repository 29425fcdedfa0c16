/// <summary>
/// Campaign, PvP and Replay match modes, implicitly numbered 0 to 2.
/// </summary>
public enum MatchMode
{
    Campaign,
    PvP,
    Replay
}
