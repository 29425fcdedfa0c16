/// <summary>
/// Describes a box type by number, with its name, material and icon ID.
/// </summary>
public class boxTypeData :  IUniqueId
{
	public boxTypeData ()
	{
	}
	public string uniqueID {get;set;}
	public int type {get;set;}
	public string name {get;set;}
	public string usedMaterial {get;set;}
	public string iconID {get;set;}
}
