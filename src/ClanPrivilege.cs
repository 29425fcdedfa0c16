/// <summary>
/// Named clan privileges: changing settings, kicking members and building farms.
/// </summary>
public enum ClanPrivilege
{
	changeClanSettings,
	kickMember,
	buildFarms,
}
