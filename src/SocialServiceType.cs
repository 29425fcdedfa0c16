/// <summary>
/// Social sign-in services an account can be linked to. Google is the same service as GooglePlay.
/// </summary>
public enum SocialServiceType
{
    Facebook,
    GameCenter,
    GooglePlay,
    Google = GooglePlay
}
