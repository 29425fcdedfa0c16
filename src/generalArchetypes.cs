using UnityEngine;

/// <summary>
/// Hero archetype fields, shaped like those on CommanderData.
/// </summary>
public class generalArchetypes{
    /// <summary>
    /// Schlüssel der auf einen Belohnungsbundle-Eintrag in xml verweist
    /// </summary>
    public string uniqueID { get; set; }
    public string heroUnitInstanceID { get; set; }
    public string specialUnitID { get; set; }
    public string energieMechanicID { get; set; }
    public float heroPercentageFillupSpeed { get; set; }
    public string hero_desc { get; set; }
    public string energieMechanic_desc { get; set; }
}
