/// <summary>
/// Progress of a challenge run: event and instance IDs, lives left and matches won.
/// </summary>
public class CurrentChallengeEvent
{
    public string challengeEventID { get; set; }
    public string challengeInstanceID { get; set; }
    public int remainingLives { get; set; }
    public int matchesWon { get; set; }
}
