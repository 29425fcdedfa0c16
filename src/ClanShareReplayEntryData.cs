/// <summary>
/// News entry for a shared clan replay; the constructor sets its news type to ClanShareReplay.
/// </summary>
public class ClanShareReplayEntryData : ClanNewsObjectBase {
    public ClanShareReplayEntryData() { newsType = NewsItemType.ClanShareReplay; }
    public string playerName { get; set; }
    public string enemyName { get; set; }
    public string replayId { get; set; }
    public string message { get; set; }
}
