using System;
using System.Collections.Generic;

/// <summary>
/// The drop zones that open with a building of the level: Id matches the building's position Id
/// ("dropblock" holds the zones that belong to no building).
/// </summary>
[Serializable]
public class DropZoneDefinition
{
    public string Id;
    public List<DropZone> LinkedDropZones;
}
