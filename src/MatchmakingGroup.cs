/// <summary>
/// The pool a ranked room is matched in: trophies (Default) or challenge points.
/// </summary>
public enum MatchmakingGroup
{
    Default,
    Challenge
}
