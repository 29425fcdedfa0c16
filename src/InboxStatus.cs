/// <summary>
/// Mailbox counters: the total number of messages and the number that are unread.
/// </summary>
public class InboxStatus
{
    public InboxStatus () {}

    public int totalCount { get; set; }
    public int unreadCount { get; set; }
}
