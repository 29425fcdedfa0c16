/*
 * Upgrade types: the cost and XP reward of each upgrade step, a card's running upgrade timer, the
 * per-level cost table with a max level, and a bundle of unit, card and cost.
 */
using System;
using System.Collections.Generic;

public class UpgradeCostData
{
    public int cardCost;
    public int scCost;
    public int hcCost;
    public int xpReward;
}

public class CardUpgradeInfo
{

    public CardUpgradeInfo ()
    {
    }

    public string UpgradeFinishTime { get; set; }
    public int OldLevel { get; set; }
    public int NewLevel { get; set; }
    public string UnitId { get; set; }
    /// <summary>
    /// Returns 0 once the parsed finish time is no longer in the future. Otherwise TimeHelper
    /// counts the seconds from the raw string.
    /// </summary>
    public int GetSecondsUntilFinished ()
    {
        int remainingSeconds = 0;
        DateTime targetData = TimeHelper.ParseStringToTime (UpgradeFinishTime, false);

        var isFutureTarget = TimeHelper.TimeIsInFuture (targetData);

        if (isFutureTarget) {
            remainingSeconds = TimeHelper.GetSecondsUntilTargetTime (UpgradeFinishTime);
        }

        return remainingSeconds;
    }
}

public class UpgradeData
{
    /// <summary>
    /// Initialized to an empty list, so it is never null after construction.
    /// </summary>
    public List<UpgradeCostData> upgradeCosts = new List<UpgradeCostData>();
    public int MaxLevel;
}

public class UpgradeInformation
{
    public unitData unit;
    public CardCollectionInfo cardInfo;
    public UpgradeCostData upgInfo;

}
