/// <summary>
/// Server-side user data; holds only the ID of the selected hand.
/// </summary>
internal class ServerUserData
{
    public ServerUserData () {}

    public int handID { get; set; }
}
