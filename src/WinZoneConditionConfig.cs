using System;
using UnityEngine;

/// <summary>
/// Serializable so Unity can store and edit this config inside components; every field is public
/// for that reason.
/// </summary>
[Serializable]
public struct WinZoneConditionConfig
{
    public DropZoneType Type;
    public ConditionInfluenceType InfluenceType;

    /// <summary>
    /// In the case that the condition influence type does not involve the original owners
    /// of the zone, we need a different PlayerSlot for winning the zone
    /// </summary>
    public PlayerSlot SpecificPlayerToUnlockZone;

    /// <summary>
    /// Used for editing purpose, stores the player that owns this zone
    /// </summary>
    public PlayerSlot OriginalPlayerOwner;

    /// <summary>
    /// Used to silence certain floats, used to pre-define the count of units necessary
    /// to acquire this drop zone
    /// </summary>
    public int EntityCountNeededToWinZone;
}
