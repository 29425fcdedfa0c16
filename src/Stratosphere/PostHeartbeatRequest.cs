namespace Stratosphere
{
    /// <summary>
    /// Tells the backend the client is still there; carries only the session ticket.
    /// </summary>
    public class PostHeartbeatRequest : AlmeliaRequest
    {
    }
}
