/*
 * News item flagged as a system message that holds a clan XP value.
 */
using UnityEngine;
using SimpleJson;
public class ClanNewsXP  : NewsItem
{
    public ClanNewsXP() : base()
    {
        this.newsType = NewsItemType.ClanXP;
        this.isSystemMessage = true;
    }

    public int newXP { get; set; }
}
