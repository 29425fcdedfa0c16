/*
 * Upgrade record keyed by uniqueID, holding a rarity plus currency cost, card cost and rewarded
 * clan XP as strings.
 */
using UnityEngine;

public class clanWarsUpgradeData : IUniqueId
{
    public string uniqueID { get; set; }
    public int rarity { get; set; }
    public string currencyCost { get; set; }
    public string cardCost { get; set; }
    public string rewardedClanXP { get; set; }

}
