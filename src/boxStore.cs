/// <summary>
/// Store listing that sells one box type in an arena at a price.
/// </summary>
public class boxStore :  IUniqueId
{
	public boxStore ()
	{
	}
	public string uniqueID {get;set;}
	public int typeID {get;set;}
	public int arena {get;set;}
	public int price {get;set;}
}
