/// <summary>
/// Privilege flags granted to one clan role, keyed by role number.
/// </summary>
public class clanRoles {
	public clanRoles ()
	{
	}
	public int role { get; set; }
	public bool changeClanSettings { get; set; }
	public bool kickMember { get; set; }
	public bool buildFarms { get; set; }
}
