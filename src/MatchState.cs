/// <summary>
/// None is 0, so an unset MatchState reads as None.
/// </summary>
public enum MatchState
{
    None,
    WaitingForPlayers,
    Reconnect,
    Running,
    Overtime,
    Over
}
