/// <summary>
/// Request and donate amounts for one card rarity.
/// </summary>
public class clanWarsRequestData {
	public clanWarsRequestData ()
	{
	}
	public int rarity{get;set;}
	public int requestAmount{get;set;}
	public int donateAmount {get;set;}
}
