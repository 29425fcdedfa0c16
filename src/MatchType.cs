/// <summary>
/// Kind of match being played. Sent to the backend as an int; SinglePlayer, MultiPlayer and
/// MultiplayerVsNPC (0 to 2) share one arena level counter.
/// </summary>
public enum MatchType
{
    SinglePlayer,
    MultiPlayer,
    MultiplayerVsNPC,
    Challenge,
    ClanWars,
    Raid,
    Tutorial
}
