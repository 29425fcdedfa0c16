/// <summary>
/// State of a clan friendly battle request; FriendlyBattleRequestNewsEntry indexes its texts by it.
/// </summary>
public enum FriendBattleStatus
{
    WaitingForPlayer,
    CurrentlyPlaying,
    Finished,
    Cancelled
}
