/// <summary>
/// Explicit values run -1 to 3; WindwalkPlayer and WindwalkEnemy implicitly take 4 and 5.
/// </summary>
public enum MaterialTarget
{
    Neutral=-1,
    Player1=0,
    Player2=1,
    HitEffect=2,
    Ghost=3,
    WindwalkPlayer,
    WindwalkEnemy
}
