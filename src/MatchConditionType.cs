/// <summary>
/// The match rules MatchDefinition can select; each maps to one MatchCond_* class.
/// </summary>
public enum MatchConditionType
{
    Never,
    Always,
    PlayerBaseDestroyed,
    PlayerHasMoreBunkers,
    PlayersEqualAmountOfBunkers,
    PlayerHasMoreConqueredTowers,
    PlayersEqualAmountOfConqueredTowers,
    PlayerOwnsAmountOfConqueredTowers,
    BothPlayersLessThanAmountConqueredTowers,
    BothPlayersEqualBattlePoints
}
