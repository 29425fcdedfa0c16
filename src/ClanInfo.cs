/// <summary>
/// Plain data holder for a player's clan name, emblem id and rank.
/// </summary>
public class ClanInfo
{
    public string ClanName { get; set; }

    public int ClanEmblemId { get; set; }

    public ClanRoleType MemberRank { get; set; }
}
