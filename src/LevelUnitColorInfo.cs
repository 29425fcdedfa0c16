/*
 * Holds color settings for units: team colors per player slot, windwalk colors per client type,
 * one ghost color and a hit highlight intensity.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Warzone;
using TrueSync;

[CreateAssetMenu]
public class LevelUnitColorInfo : ScriptableObject
{
    [Serializable]
    public class PlayerSlotToInfoMapping
    {
        public PlayerSlot Slot;

        public UnitColorInfo Info;
    }

    [Serializable]
    public class PlayerClientTypeToInfoMapping
    {
        public PlayerClientType ClientType;

        public UnitColorInfo Info;
    }

    public List<PlayerSlotToInfoMapping> TeamColorsPerPlayerSlot;

    public List<PlayerClientTypeToInfoMapping> WindwalkColorsPerClientType;

    public UnitColorInfo GhostColor;

    public float OnHitHighlightIntensity;

    /// <summary>
    /// Prefills both lists with one entry per enum value, so a newly created asset shows a row for
    /// every slot and client type, with its Info left unset.
    /// </summary>
    public LevelUnitColorInfo()
    {
        TeamColorsPerPlayerSlot = new List<PlayerSlotToInfoMapping>();

        foreach (PlayerSlot slot in Enum.GetValues(typeof(PlayerSlot)))
        {
            TeamColorsPerPlayerSlot.Add(new PlayerSlotToInfoMapping() { Slot = slot });
        }

        WindwalkColorsPerClientType = new List<PlayerClientTypeToInfoMapping>();

        foreach (PlayerClientType clientType in Enum.GetValues(typeof(PlayerClientType)))
        {
            WindwalkColorsPerClientType.Add(new PlayerClientTypeToInfoMapping() { ClientType = clientType });
        }
    }
}
