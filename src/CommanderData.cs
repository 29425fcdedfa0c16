using UnityEngine;
using System.Collections.Generic;

public class CommanderData : baseData
{
    /// <summary>
    /// Schlüssel index bei 1 beginnend von links nach rechts
    /// </summary>
    public int indexPos { get; set; }
    public string heroUnitInstanceID { get; set; }
    public string specialUnitID { get; set; }
    public string energieMechanicID { get; set; }
    public float heroPercentageFillupSpeed { get; set; }
    public float heroPercentageLevelMultiplikator { get; set; }
    public string hero_name { get; set; }
    public string hero_desc { get; set; }
    public string energieMechanic_desc { get; set; }
    /// <summary>
    /// Gibt an ob der Held schon freigeschaltet ist, mit dem Paar SchlüsselCardID[PlayerID] = Liste<KorrespondierendenEinheiten> wird jeder Held einer Einheit zugeordnet 
    /// 
    /// </summary>
    public bool bActive { get; set; }
    public string heroEnergyCharges { get; set; }
    public string heroUnitIdsPerStage { get; set; }
    public string lockedDisplayText { get; set; }
    public int arenaToUnlock { get; set; }


    /// <summary>
    /// Splits heroEnergyCharges into one float per entry, parsed by the inherited GetListFromValue.
    /// </summary>
    public List<float> GetAllHeroCharges()
    {
        return GetListFromValue<float>( heroEnergyCharges );
    }

    /// <summary>
    /// One hero unit id per stage, taken from heroUnitIdsPerStage in stored order, so list position
    /// is the stage.
    /// </summary>
    public List<string> GetAllHeroUnitIds()
    {
        return GetListFromValue<string>(heroUnitIdsPerStage);
    }
     
    /// <summary>
    /// specialUnitID may hold several ids in one serialized value; this returns them all as a list.
    /// </summary>
    public List<string> GetHeroSpecialUnits()
    {
        return GetListFromValue<string>( specialUnitID );
    }
}
