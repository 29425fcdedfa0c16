/*
 * Works out how many free, loot and battle boxes a player can open by comparing server timer
 * strings with the app's corrected local time, and looks up box definitions and prices in
 * GlobalAppData. Each timer is treated as the moment the stock is full again: the seconds still
 * remaining, divided by one refill interval and rounded up, is how many boxes are missing from the
 * maximum.
 */
using UnityEngine;
using System;

public class LuckyBox
{
    /// <summary>
    /// Kinds of box slot; None is the enum's default value 0.
    /// </summary>
    public enum SlotType
    {
        None,
        Free,
        Loot,
        Battle,
        Store,
        Credit,
        Predefined,
        FirstTimeBuyer,
        Common,
    }

    public class LuckyBoxStatus
    {
        const int MAX_BATTLEBOX = 15;

        public string freeBoxTimer { get; set; }
        public int freeBoxMaximum { get; set; }
        public string lootBoxTimer { get; set; }
        public int battleBoxGauge { get; set; }
        public string battleBoxTimer { get; set; }
        public int battleBoxOpenCount { get; set; }
        public string lastMatchLocalTime { get; set; }

        public int GetRemainingTimeForFreeBox()
        {
            // DateTime.Parse throws on a null or unparsable string; the result is seconds until
            // the timer, truncated toward zero and negative once the timer has passed.
            DateTime timer = DateTime.Parse(freeBoxTimer);
            DateTime localTime = GlobalAppData.instance.GetCorrectedLocalTime();

            var timeSpan = timer.Subtract(localTime);

            return (int)timeSpan.TotalSeconds;
        }

        /// <summary>
        /// Get remaining time until next free box counts.
        /// 0 when ready.
        /// </summary>
        /// <returns></returns>
        public int GetRemainingTimeForNextFreeBox()
        {
            var remainingTimeInSec = GetRemainingTimeForFreeBox();

            if (remainingTimeInSec > 0)
            {
                GlobalVariableDictionary varDict = GlobalAppData.instance.globalVariableDictionary;

                // freeBoxRefillSpeed is in minutes, so times 60 gives the interval in seconds; the
                // remainder is the time to the next box, e.g. an 1800 s interval with 4000 s
                // remaining gives 400.
                var freeBoxDelayInSec = varDict.freeBoxRefillSpeed() * 60;
                return remainingTimeInSec % freeBoxDelayInSec;
            }

            return 0;
        }

        public int GetAvailableFreeBoxAmount()
        {
            GlobalVariableDictionary varDict = GlobalAppData.instance.globalVariableDictionary;

            var maxFreeBox = varDict.freeBoxMaximum();
            var freeBoxRefillSpeed = varDict.freeBoxRefillSpeed() * 60;
            int remainingTimeInSec = GetRemainingTimeForFreeBox();

            if (remainingTimeInSec > 0)
            {
                int current;
                // Worked example: max 3, interval 1800, 4000 s remaining gives quotient 2 and
                // remainder 400, so 3-2-1 = 0 boxes; at 3600 s it is 3-2-0 = 1. This count is not
                // clamped, so more than max intervals remaining gives a negative number.
                int boxCountTimePassed = System.Math.DivRem(remainingTimeInSec, freeBoxRefillSpeed, out current);

                int available = maxFreeBox - boxCountTimePassed - (current > 0 ? 1 : 0);
                return available;
            }

            return maxFreeBox;
        }

        int GetRemainingTimeForLootBox()
        {
            DateTime timer = DateTime.Parse(lootBoxTimer);
            DateTime localTime = GlobalAppData.instance.GetCorrectedLocalTime();

            var timeSpan = timer.Subtract(localTime);

            return (int)timeSpan.TotalSeconds;
        }

        public int GetRemainingTimeForNextLootBox()
        {
            var remainingTimeInSec = GetRemainingTimeForLootBox();
            
            var maxLootBoxCount = GlobalAppData.instance.GetPlayerLevelInfo().chestsPerDay;
            // Loot boxes refill evenly over one day: 86400 seconds divided by chestsPerDay with
            // integer division, e.g. 4 per day gives 21600 s; 0 per day throws
            // DivideByZeroException.
            var lootBoxRefillSpeedInSec = 86400 / maxLootBoxCount;
            
            if (remainingTimeInSec > 0)
            {
                return remainingTimeInSec % lootBoxRefillSpeedInSec;
            }

            return 0;
        }

        public int GetAvailableLootBoxAmount()
        {
            var maxLootBoxCount = GlobalAppData.instance.GetPlayerLevelInfo().chestsPerDay;
            var lootBoxRefillSpeedInSec = 86400 / maxLootBoxCount;
            var remainingTimeInSec = GetRemainingTimeForLootBox();
            
            if (remainingTimeInSec > 0)
            {
                int current;
                int boxCountTimePassed = System.Math.DivRem(remainingTimeInSec, lootBoxRefillSpeedInSec, out current);

                // Count up to ensure amount of loot boxes always <= chestsPerDay.
                int available = maxLootBoxCount - boxCountTimePassed - (current > 0 ? 1 : 0);
                // Clamped to 0..chestsPerDay, so a remaining time longer than a full day yields 0
                // instead of a negative count.
                int updated = Math.Min(maxLootBoxCount, Math.Max(0, available));
                return updated;
            }

            return maxLootBoxCount;
        }

        public int GetRemainingTimeForBattleBox()
        {
            // no lastMatchTime? handle as if the countdown is already over
            DateTime lastFightTime = GlobalAppData.instance.GetCorrectedLocalTime();
            if (!string.IsNullOrEmpty(battleBoxTimer))
            {
                lastFightTime = DateTime.Parse(battleBoxTimer);
            }
            // Get current time from app
            DateTime localTime = GlobalAppData.instance.GetCorrectedLocalTime();

            // With no timer, both times come from separate calls that differ by a fraction of a
            // second at most, so the truncated result is 0.
            var timeSpan = lastFightTime.Subtract(localTime);

            return (int)timeSpan.TotalSeconds;
        }

        // should always be >= 0 (unless something is broken)
        public int GetRemainingTimeForNextBattleBox()
        {
            var remainingTimeInSec = GetRemainingTimeForBattleBox();

            if (remainingTimeInSec > 0)
            {
                GlobalVariableDictionary varDict = GlobalAppData.instance.globalVariableDictionary;

                // let's calculate the time it takes for the upgrade of one box!
                var battleBoxRefillSpeed = varDict.battleBoxCooldownTime() / varDict.maxBattleBoxCount() * 60;
                return remainingTimeInSec % battleBoxRefillSpeed;
            }

            return 0;
        }

        public int GetCollectableBattleBoxAmount()
        {
            GlobalVariableDictionary varDict = GlobalAppData.instance.globalVariableDictionary;

            var maxBattleBoxCount = varDict.maxBattleBoxCount();
            var battleBoxRefillSpeed = varDict.battleBoxCooldownTime() / varDict.maxBattleBoxCount() * 60;
            var remainingTimeInSec = GetRemainingTimeForBattleBox();

            if (remainingTimeInSec > 0)
            {
                int current;
                int boxCountTimePassed = System.Math.DivRem(remainingTimeInSec, battleBoxRefillSpeed, out current);

                // Count up to ensure amount of battle boxes always <= maxBattleBoxCount.
                int available = maxBattleBoxCount - boxCountTimePassed - (current > 0 ? 1 : 0);
                // Not clamped, unlike the loot box count, so it can leave the 0..max range.
                return available;
            }

            return maxBattleBoxCount;
        }

        public bool IsBattleBoxLocked()
        {
            // Always reports the battle box as unlocked.
            return false;
        }

        public int GetBattleBoxGauge()
        {
            return battleBoxGauge;
        }

        public int GetMaxBattleBoxGauge()
        {
            // The gauge maximum is the fixed constant 15, not a value read from
            // GlobalVariableDictionary.
            return MAX_BATTLEBOX;
        }
    }

    public static class Helper
    {
        /// <summary>
        /// Returns the entry for boxID, or null when the dictionary has no such key.
        /// </summary>
        public static luckyBoxData GetLuckyBoxData(string boxID)
        {
            luckyBoxData luckyBox = null;

            var gApp = GlobalAppData.instance;

            if (gApp.luckyBoxDictionary.ContainsKey(boxID))
            {
                return gApp.luckyBoxDictionary[boxID];
            }

            return luckyBox;
        }

        public static boxTypeData GetLuckyBoxTypeData(int iType)
        {
            var gApp = GlobalAppData.instance;

            // Find gives the first box type whose type matches iType, or null when none does.
            var luckyBoxType = gApp.boxTypes.Find(x => x.type == iType);

            if (luckyBoxType != null)
            {
                return luckyBoxType;
            }

            return null;
        }

        public static int GetLuckyBoxPrice(int iType, int arenaLevel)
        {
            var gApp = GlobalAppData.instance;

            // Both the box type and the arena level must match; with no match, the int.MaxValue
            // sentinel is larger than any real int price.
            var luckyBoxPrice = gApp.boxStoreData.Find(x => x.typeID == iType && x.arena == arenaLevel);

            if (luckyBoxPrice != null)
            {
                return luckyBoxPrice.price;
            }

            // Return max integer if no price was found.
            return int.MaxValue;
        }
    }
}
