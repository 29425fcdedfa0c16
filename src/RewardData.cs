/*
 * Reward definition row identified by uniqueID.
 */
using UnityEngine;

public class rewardData : IUniqueId
{
    public rewardData() { }

    public string uniqueID { get; set; }
    public string type { get; set; }
    public string itemID { get; set; }
    public int amount { get; set; }
    public bool useArenaLevel { get; set; }

    /// <summary>
    /// Copies every field; all five are value types or immutable strings, so editing the copy
    /// leaves the original unchanged.
    /// </summary>
    public rewardData GenerateCopy()
    {
        rewardData newData = new rewardData()
        {
            uniqueID = uniqueID,
            type = type,
            itemID = itemID,
            amount = amount,
            useArenaLevel = useArenaLevel
        };

        return newData;
    }
}
