/// <summary>
/// Match events a tutorial step can wait for; TutorialMatchController counts each one.
/// </summary>
public enum EventListenType
{
    None,
    PlayersCreated,
    CardDrag,
    StopCardDrag,
    CardPlayed,
    UnableToPlayCard,
    PlatformConquered,
    HeroEnergyFull,
    HeroUnitPlayed,
    MatchEnded,
    MatchWon,
    MatchLostOrDrawn
}
