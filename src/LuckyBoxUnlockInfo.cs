/*
 * Serializable record of a collected lucky box and its unlock timer, with helpers that turn
 * remaining or total unlock seconds into a rush cost through the backend's skip-cost table.
 */
using System;

[Serializable]
public class LuckyBoxUnlockInfo
{
    public string luckyBoxID;
    public string unlockTimeRaw;
    public bool bUnlockStarted;
    public int arenaCollectedIn;
    public int winStreakWhenCollected;

    public int GetRushCostForRemainingTime()
    {
        int secondsLeft = TimeHelper.GetSecondsUntilTargetTime(GetUnlockTime());  
        return GetRushCost(secondsLeft);
    }

    public int GetTotalRushCost()
    {
        int totalUnlockTime = GlobalAppData.instance.luckyBoxDictionary[luckyBoxID].unlockTime;

        return GetRushCost(totalUnlockTime);
    }

    public int GetUnlockTimeInSeconds()
    {
        return GlobalAppData.instance.luckyBoxDictionary[luckyBoxID].unlockTime;
    }

    public int GetTimeLeftInSeconds()
    {
        int secondsLeft = TimeHelper.GetSecondsUntilTargetTime(GetUnlockTime());
        return secondsLeft;
    }

    public DateTime GetUnlockTime()
    {
        // DateTime.Parse throws FormatException if unlockTimeRaw is not a parseable date string,
        // and every time-left and rush-cost call goes through here.
        return DateTime.Parse(unlockTimeRaw);
    }

    private int GetRushCost(int secondsLeft)
    {
        // The skip times and skip costs are passed to the backend side by side as two arrays,
        // together with the seconds to price.
        int[] unlockSkipTimes = GlobalAppData.instance.globalVariableDictionary.GetUnlockSkipTimes().ToArray();
        int[] unlockSkipCost  = GlobalAppData.instance.globalVariableDictionary.GetUnlockSkipCosts().ToArray();

        return BackendManager.Instance.GetSkipHCCosts(secondsLeft, unlockSkipTimes, unlockSkipCost);
    }  
}
