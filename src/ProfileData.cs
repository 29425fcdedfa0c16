/*
 * Holds a player's profile as public properties, along with helpers for win-streak bonuses and
 * reflection-based cloning and diffing. Clone and GetDiff both walk every public readable
 * property, so a property added to the class is picked up by both without further changes. The
 * hard-currency setter reports spending to PlayerDataCollectorHandler. The win-streak bonus reads
 * its tables from GlobalAppData's global variables.
 */
using Stratosphere;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Warzone;
using UnityEngine;


public class ProfileData
{
	public static ProfileData Last;
	public int version { get; set; }
	public string gameID { get; set; }	
	public string userID { get; set; }
	public string shortID { get; set; }
	public string username { get; set; }
	public int xp { get; set; }
    public int trophies { get; set; }
    public SecuredInt softCurrency { get; set; }
    
    SecuredInt _hardCurrencyInternal;
    public SecuredInt hardCurrency
    {
        get
        {
            return _hardCurrencyInternal;
        }
        set
        {
            // Only a decrease relative to the current value records hasSpentHC, and every later
            // decrease sets the flag to 1 again; raising the amount or keeping it the same leaves
            // the collector untouched.
            if (value < hardCurrency)
            {
                PlayerDataCollectorHandler.Instance.SetValueForElement("hasSpentHC", 1);
            }
            _hardCurrencyInternal = value;
        }
    }
    
    public int arenaLevel { get; set; }
    public int firstTimeBuyerToken { get; set; }
    public bool hasBoughtFirstTimeBuyerPackage { get; set; }
    
    public int currentHand { get; set; }
    public List<HandData> hands { get; set; }
    public Dictionary<string, CardCollectionInfo> cardCollection { get; set; }
    public List<string> ownedSkins { get; set; }

	public string NewCommanderId { get; set; }
	public List<string> CommanderCollection{ get; set; }

    public string clanID { get; set; }

    public bool isSocialAccount { get; set; }
	public bool isFacebookConnected { get; set; }

    public Dictionary<string,int> campaignMissionStats { get; set;}
    public string lastClanGiftRequestTime { get; set; }
    
    public string banUntil { get; set; }
    public string ftbUntil { get; set; }

    public bool TestIfCardWithIdIsInCardCollection(string uniqueID)
    {
        if (!GlobalAppData.instance.playerProfile.cardCollection.ContainsKey(uniqueID))
        {
            Debug.LogError("UnitData: Card with id '" + uniqueID + "' not in player card collection!");
        }
        return true;
    }

    public bool bFreeChallengeToken { get; set; }
    

    public System.DateTime GetLastClanGiftRequestDateTime()
    {
        // Missing or empty text yields DateTime.MinValue. Other text goes through DateTime.Parse,
        // which throws FormatException on text it cannot read.
        System.DateTime time = System.DateTime.MinValue;
        if (!String.IsNullOrEmpty(lastClanGiftRequestTime))
        {
            time = System.DateTime.Parse(lastClanGiftRequestTime);
        }
        return time;
    }

    public List<LuckyBoxUnlockInfo> luckyBoxInventory { get; set; }
    
    public int partnerID { get; set; }

    public static int GetWinStreakBonusForStreakLength(int length)
    {
        var levelBorders = GlobalAppData.instance.globalVariableDictionary.GetSplittedElements<int>("winStreakLevelBorders");
        var winStreakBoniPerRange = GlobalAppData.instance.globalVariableDictionary.GetSplittedElements<int>("winStreakBoniPerRange");

        var result = 0;
        // Every border at or below length assigns its paired bonus, so the last such border
        // visited wins. With borders [3, 5, 10] and boni [10, 20, 50], length 6 matches 3 and then
        // 5 and returns 20, while length 2 matches none and returns 0.
        levelBorders.For((elememt, index) => 
        {
            if (length >= elememt)
            {
                result = winStreakBoniPerRange[index];
            }
        });

        return result;
    }

    public int GetWinStreakBonusForPlayer()
    {
        // The streak length comes from the collector entry numCurrentMatchesWonInStreak, not from
        // any field of this profile.
        var numWinStreak = PlayerDataCollectorHandler.Instance.GetValueForEntry<int>("numCurrentMatchesWonInStreak");

        return GetWinStreakBonusForStreakLength(numWinStreak);
    }

    /// <summary>
    /// Create a copy of Profile with deep-cloned values of all readable properties
    /// </summary>
    public ProfileData Clone()
    {
        var other = new ProfileData();

        var properties = typeof(ProfileData)
                    .GetProperties()
                    .Where(x => x.CanRead)
                    .ToList();

        foreach (var prop in properties)
        {
            var thisPropValue = prop.GetValue(this, null);
            // Null values are skipped, so the copy keeps the new instance's defaults for them.
            // Assigning through SetValue runs each property's setter, including hardCurrency's
            // spend check.
            if (thisPropValue != null)
            {
                var newCopy = thisPropValue.DeepClone();
                prop.SetValue(other, newCopy, null);
            }
        }

        return other;
    }

    public Dictionary<String, object> GetDiff(ProfileData prev)
    {
        var diff = new Dictionary<String, object>();
        var properties = typeof(ProfileData)
                            .GetProperties()
                            .Where(x => x.CanRead)
                            .ToList();

        foreach (var prop in properties)
        {
            var firstPropValue = prop.GetValue(prev, null);
            var secondPropValue = prop.GetValue(this, null);

            // Values are compared by their JSON text, so two distinct objects with identical
            // contents count as equal and produce no diff entry.
            var firstProcValStr = JsonWrapper.SerializeObject(firstPropValue);
            var secondProcValStr = JsonWrapper.SerializeObject(secondPropValue);

            if (string.Compare(firstProcValStr, secondProcValStr) != 0 )
            {
                // The diff stores this instance's value itself, keyed by property name, rather
                // than a copy.
                diff.Add(prop.Name, secondPropValue);
            }
        }

        return diff;
    }
}
