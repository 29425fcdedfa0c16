/*
 * Clan news entry for a card gift request. It tracks which users have sent the card and decides
 * whether the local player may still send one.
 */
using UnityEngine;
using SimpleJson;
using System;
using System.Collections.Generic;

/// <summary>
/// Represents a clan news item for a card gift request
/// </summary>
public class ClanNewsGiftItem : ClanNewsObjectBase
{
    public ClanNewsGiftItem() : base()
    {
        this.newsType = NewsItemType.ClanCardGift;
    }
    public string requestID { get; set; }
    public string itemID { get; set; }
    public int maxAmount { get; set; }
    public int currentAmount { get; set; }
    public string giftTimer { get; set; }

    public List<string> senders { get; set; }

    // convenience getter
    public int TimesIAlreadyGifted
    {
        get
        {
            var myID = GlobalAppData.instance.playerProfile.userID;
            if (null == this.senders)
            {
                return 0;
            }
            // Duplicates are counted, so a user ID listed twice counts as two gifts.
            return this.senders.FindAll(x => x == myID).Count;
        }
    }

    // convenience method
    public DateTime GetExpireTime()
    {
        var time = DateTime.Parse(this.giftTimer);
        return time;
    }

    public bool IsGiftable()
    {
        // first of all check if the card is already given too often by me
        if (null != this.senders)
        {
            var app = GlobalAppData.instance;
            var myID = app.playerProfile.userID;
            var givenByMe = this.senders.FindAll(x => x == myID);

            // check rarity
            var isRare = false;
            // The limit starts at 0 and stays there when the unit or the arena level is not found.
            // In that case the count check below returns false.
            var maxAmount = 0;
            var unit = app.unitsDictionary.GetValueOrNull(this.itemID);
            if (null != unit)
            {
                // A rarity of 1 selects the arena's rare donation limit; any other value selects
                // the common limit.
                isRare = (1 == unit.rarity); ;
                var arenaLevel = app.arenaDataDictionary.GetValueOrNull(app.getArenaLevel());
                if (null != arenaLevel)
                {
                    maxAmount = isRare ? arenaLevel.donateAmountRare : arenaLevel.donateAmountCommon;
                }
            }

            if (givenByMe.Count >= maxAmount)
            {
                return false;
            }
        }
        // With no senders list, nobody has gifted yet, so the card counts as giftable.
        return true;
    }
}
