using System.Linq;
using UnityEngine;

/// <summary>
/// MonoBehaviour holding only the fields Unity needs to serialize.
/// </summary>
public class HeroData : MonoBehaviour /// struct data wird nur noch unity minimum gebraucht 
{
    /// <summary>
    /// Heropower UniqueID from ItemXML
    /// </summary>
    public string uniqueID;
	/// <summary>
	/// specialUnitID from Hero Powers with different Damage
	/// </summary>
	public string specialUnitID;
}
