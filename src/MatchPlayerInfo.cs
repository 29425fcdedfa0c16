/// <summary>
/// Holds one match player's data in public mutable fields; Trophies starts at -1, while Level and
/// WinStreakLength default to zero.
/// </summary>
public class MatchPlayerInfo
{
    public string Name;
    public ClanInfo ClanInfo;
    public System.Collections.Generic.List<string> PlayerDeck;
    public string CommanderId;
    public int WinStreakLength;
    public string SpecialUnitId;
    public System.Collections.Generic.List<int> CardLevels;
    public System.Collections.Generic.List<int> CardSkins;
    public int Level;
    public int Trophies = -1;
}
