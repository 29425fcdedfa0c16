using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// None comes first, so it is the value of any unset field.
/// </summary>
public enum IncreasableValue
{
    None,
    DeathDamageFactorIndex,
    MoveSpeed
}

/// <summary>
/// Simple struct that allows to link a set of preset waypoints to a player slot, this is mainly used
/// in the campaign match mode to override the player slot for the AI when an old map should be used for
/// a new enemy AI player
/// </summary>
[Serializable]
public struct InitialWaypointsForPlayer
{
    /// <summary>
    /// This is a struct, but copies still share the same InitialPathWaypoints list by reference.
    /// </summary>
    public PlayerSlot PlayerSlot;
    public List<Waypoint> InitialPathWaypoints;

    /// <summary>
    /// Since waypoints only really work for normal units we need to present an override option for
    /// owned entities (entities that have a master entity), to do this just select the ids
    /// of the entity (required to be named that in avoid editing), that must be owned to override
    /// the waypoints and then use the ConditionState boolean to determine when the waypoints are
    /// overriden by those taht require always TRUE, and those that require FALSE
    /// </summary>
    public string ConditionalOwnedEntityId;
    /// <summary>
    /// Only meaningful together with ConditionalOwnedEntityId above.
    /// </summary>
    public bool OwnConditionState;
}
