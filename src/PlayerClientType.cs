/// <summary>
/// Which client's player a UI element represents. Local is the same value as LocalPlayer.
/// </summary>
public enum PlayerClientType
{
    LocalPlayer,
    OtherPlayer,
    Server,
    Local = LocalPlayer
}
