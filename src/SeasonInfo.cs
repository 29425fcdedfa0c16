/// <summary>
/// Season state: whether a season is running and its next trigger time.
/// </summary>
public class SeasonInfo
{
    public SeasonInfo () {}
    public bool isRunning { get; set; }
    public string nextTriggeringTime { get; set; }
}
