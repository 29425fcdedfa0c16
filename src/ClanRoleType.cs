/// <summary>
/// Clan roles from Leader (0) to Member (3); Max is an alias equal to Member.
/// </summary>
public enum ClanRoleType
{
	Leader,
	Coleader,
	Elder,
	Member,
	Max = Member
}
