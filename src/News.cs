/*
 * News entries shown through ITitledMessage. NewsItemGiftItem adds gift data and checks whether
 * the local player may still donate, using the unit and arena tables in GlobalAppData.
 */
using GameSparks.Collection;
using GameSparks.Core;
using SimpleJson;
using System;
using System.Collections.Generic;
using Warzone.Helper;


public class NewsItem : ITitledMessage
{
    public NewsItem() { }

    public string id{ get; set; }
    public string header{ get; set; }
    public string body{ get; set; }
    public string registerTime{ get; set; }
    public string type{ get; set; }
    public NewsItemType newsType { get; set; }
    public bool isSystemMessage { get; set; }
    public string newsImageURL { get; set; }
    public string newsLinkURL { get; set; }

    //ITitledMessage
    public string GetTitle()
    {
        return header;
    }

    public virtual string GetMessageContent()
    {
        return body;
    }

    public string GetTime()
    {
        // Null or empty registerTime gives a null time string instead of calling TimeHelper.
        if (string.IsNullOrEmpty(registerTime))
        {
            return null;
        }
        return TimeHelper.GetTimeAgoString(registerTime);
    }

    public string GetImageURL()
    {
        return newsImageURL;
    }

    public string GetNewsLinkURL()
    {
        return newsLinkURL;
    }
}

public class NewsItemGiftItem : NewsItem
{
    public NewsItemGiftItem() { }
    public string itemID;
    public string ownerID;
    public string ownerName;
    public int maxAmount;
    public int currentAmount;
    public string giftTimer { get; set; }
    public List<string> senders { get; set; }

    public DateTime GetExpireTime()
    {
        // DateTime.Parse uses the current culture and throws on a null or badly formed giftTimer.
        DateTime dtExpire = DateTime.Parse(giftTimer);
        return dtExpire;
    }

    /// <summary>
    /// Null senders always allows a gift. Otherwise the player's own entries are counted and
    /// compared with the arena's donate limit: the rare limit when rarity is 1, the common limit
    /// otherwise. If the unit or arena data is missing, the limit stays 0, so the result is false.
    /// Example: common limit 2 with the player's ID listed twice gives false.
    /// </summary>
    public bool  IsGiftable()
    {
        if (senders != null)
        {
            var global = GlobalAppData.instance;
            string myID = global.playerProfile.userID;
            var sendersByMe = senders.FindAll(x => x == myID);
            
            var needToClaimRare = false;
            var maxSendersCount = 0;
            unitData CurrentItem = global.unitsDictionary.GetValueOrNull(itemID);
            if (CurrentItem != null)
            {
                needToClaimRare = CurrentItem.rarity == 1;

                arenaData TournamentData = global.arenaDataDictionary.GetValueOrNull(global.getArenaLevel());
                if (TournamentData != null)
                {
                    maxSendersCount = needToClaimRare ? TournamentData.donateAmountRare : TournamentData.donateAmountCommon;
                }
            }
            if ( sendersByMe.Count >= maxSendersCount)
            {
                return false;
            }
        }

        return true;
    }
}
