/*
 * Bot opponent definition for an arena. It holds the enemy name, level, commander and hand size,
 * unit list strings, and energy multipliers for both sides and their heroes. It also names an
 * optional special unit with its level and serves as the base of missionData.
 */
using UnityEngine;

public class multiplayerBotData : IUniqueId
{
	public multiplayerBotData() {}

    public string uniqueID { get; set; }
    public int arena { get; set; }
    public string enemyName { get; set; }
    public int enemyLevel { get; set; }
    public string commander { get; set; }
    public int enemyHandSize { get; set; }
    public string unitData { get; set; }
    public string unitLevel { get; set; }
    public float playerEnergyMultiplier { get; set; }
    public float enemyEnergyMultiplier { get; set; }
    public float playerHeroEnergyMultiplier { get; set; }
    public float enemyHeroEnergyMultiplier { get; set; }
    public string specialUnit { get; set; }
    public int specialUnitLevel { get; set; } 
}
