/// <summary>
/// How NetLauncher looks for an opponent.
/// </summary>
public enum MatchmakingType
{
    Random,
    ByTrophyRanking,
    MatchForChallenge,
    MatchWithFriend
}
