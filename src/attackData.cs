/// <summary>
/// Config row for one attack: ranges, attack, burst and rotation speeds, which targets it may hit
/// (buildings, ground, air), target and player-side filters, arc size, and the action data ID it
/// triggers.
/// </summary>
public class attackData :  IUniqueId
{
	public attackData ()
	{
	}
	public string uniqueID {get;set;}
	public string name {get;set;}
	public string unitName {get;set;}
	public string attackTypes{get;set;}
	public float range{get;set;}
	public float minRange{get;set;}
	public float attackSpeed{get;set;}
	public float initAttackSpeed{get;set;}
	public float rotationSpeed{get;set;}
	public bool bAttackBuilding{get;set;}
	public bool bAttackGround{get;set;}
	public bool bAttackAir{get;set;}
	public string actionDataID{get;set;}
	public float burstFrequenz{get;set;}
	public int burstCount{get;set;}
	public string targetFilter{ get; set; }
	public string targetFilterType{ get; set; }
	public bool bAttackWhenNeutral{ get; set; }
	public bool isResetable{ get; set; }
	public string playerSideFilter{ get; set; }
	public float arcSize{ get; set; }
}
