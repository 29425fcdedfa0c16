using UnityEngine;

/// <summary>
/// Chest definition with loot ranges per currency and guaranteed card counts by rarity.
/// </summary>
public class luckyBoxData : IUniqueId{
    public string uniqueID { get; set; }
    public string name { get; set; }
    /// <summary>
    /// Typ der Truhe (Silver..) wird vom Server so verwendet
    /// </summary>
    public int type { get; set; }
    public int arenaLevel { get; set; }
    public int scLootMin { get; set; }
    public int scLootMax { get; set; }
    public int hcLootMin { get; set; }
    public int hcLootMax { get; set; }
    /// <summary>
    /// Anzahl der Karten, die man in dieser zufällige erhält
    /// </summary>
    public int cardLootAmount { get; set; }
    /// <summary>
    /// These guarantees count toward cardLootAmount rather than being added to it, assuming the
    /// server reads them that way; the shown code does not settle this.
    /// </summary>
    public int guaranteedRareCards { get; set; }
    public int guaranteedEpicCards { get; set; }
    public int guaranteedLegendaryCards { get; set; }
    /// <summary>
    /// Zeit bis sie sich automatisch öffnet
    /// </summary>
    public int unlockTime { get; set; }
}
