using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Where the level places a base or neutral building, and the buildings whose side it follows.
/// </summary>
[Serializable]
public class BaseBuildingPosition
{
    public string Id;
    public string EntityId;
    public Transform Location;
    public List<StringToStringMapping> AdditionalDataCollection;
    /// <summary>
    /// Ids of other neutral buildings of the level; null when there are none.
    /// </summary>
    public List<string> PlayerSideEntityDependencies;
}
