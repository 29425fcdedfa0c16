/// <summary>
/// A player's side in a match. The value is the player's index in Level.Players. On screen
/// Player1 is the bottom player and Player2 the top one, so those names share their values.
/// </summary>
public enum PlayerSlot
{
    Player1 = 0,
    Player2 = 1,
    Neutral = 2,
    BottomPlayer = Player1,
    TopPlayer = Player2
}
