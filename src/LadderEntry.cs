using UnityEngine;
using SimpleJson;
using System;

/// <summary>
/// Ladder row; sorting puts the most trophies first.
/// </summary>
public class LadderEntry : IComparable<LadderEntry>
{
    public LadderEntry() { }
    public string playerId { get; set; }
    public string username { get; set; }
    public int position { get; set; }

    public ClanRoleType memberRank { get; set; }

    /// <summary>
    /// Clan name of the player, empty string if player isnt in clan.
    /// </summary>
    public string clanName { get; set; }
    public int trophies { get; set; }
    /// <summary>
    /// Nicht serialisieren -  nur makieren wenn es der eigene player ist
    /// </summary>
    public bool bIsPlayer { get; set; }
    public int xp { get; set; }

    public UnityEngine.Sprite profilePicture { get; set; }

    public string lastSeen { get; set; }

    /// <summary>
    /// Compares other against this, reversing the order, so List.Sort gives descending trophies.
    /// Ties keep no defined order.
    /// </summary>
    public int CompareTo(LadderEntry other)
    {
        return other.trophies.CompareTo(this.trophies);
    }

    public int GetLevel()
    {
        return GlobalAppData.instance.GetLevelForXP(xp);
    }
    
    /// <summary>
    /// Looks up "memberRank" plus the enum's integer value, e.g. "memberRank2".
    /// </summary>
    public string getNameForRank()
    {
        return StringUtility.GetLocalizedString("memberRank" + ((int)memberRank));
    }

}
