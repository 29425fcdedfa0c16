/// <summary>
/// How GetPlayerData looks a player up; sent to the backend as an int.
/// </summary>
public enum PlayerSearchType
{
    ByID,
    ByName
}
