using UnityEngine;

/// <summary>
/// Simple interface to ensure that a certain type can reference the slot of a player
/// </summary>
public interface IHasPlayerSlot
{
    /// <summary>
    /// Get-only, so this interface lets callers read the slot but not reassign it.
    /// </summary>
    PlayerSlot Slot { get;}
}
