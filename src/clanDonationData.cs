/// <summary>
/// Donation tier: soft-currency amount, reward and clan XP granted.
/// </summary>
public class clanDonationData :  IUniqueId {
	public clanDonationData ()
	{
	}
	public string uniqueID {get;set;}
	public int donateSCAmount {get;set;}
	public string reward {get;set;}
	public int clanXP {get;set;}
}
