/// <summary>
/// Plain container pairing a clan message header with its body text.
/// </summary>
public class ClanMessage{
	public string header;
	public string body;
	public ClanMessage()
	{
	}
}
