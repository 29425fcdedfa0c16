using System;
using System.Collections.Generic;

/// <summary>
/// One player's setup in a level. PlayerId is the slot's name ("Player1", "Player2").
/// </summary>
[Serializable]
public class PlayerConfig
{
    public string PlayerId;
    public PlayerSlot Slot;
    public PlayerType Type;
    public float EnergyGenSpeedBase;
    public float MaxHeroEnergy;
    public int MaxEnergyPoints;
    public List<DropZoneDefinition> DropZones;
    public List<BaseBuildingPosition> BaseBuildingPositions;
}
