/// <summary>
/// One row per card level that lists, for each rarity (common, rare, epic, special), the amount,
/// gold and XP values.
/// </summary>
public class cardUpgradeMatrix {
	public cardUpgradeMatrix ()
	{
	}
	public int cardLevel {get;set;}
	public int common_Amount {get;set;}
	public int common_Gold {get;set;}
	public int common_XP {get;set;}
	public int rare_Amount {get;set;}
	public int rare_Gold {get;set;}
	public int rare_XP {get;set;}
	public int epic_Amount {get;set;}
	public int epic_Gold {get;set;}
	public int epic_XP {get;set;}
	public int special_Amount {get;set;}
	public int special_Gold {get;set;}
	public int special_XP {get;set;}
}
