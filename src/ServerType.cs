/// <summary>
/// Backend a game version talks to, as the int versionConfig.server.
/// </summary>
public enum ServerType
{
    Live,
    Review,
    Trailer
}
