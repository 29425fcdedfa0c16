/*
 * Clan news item holding the clan's season rank, read from the rank JSON key and formatted into
 * the clanNewsSeasonRank text. The rank stays 0 when the key is absent.
 */
using UnityEngine;
using SimpleJson;

//! \brief Represents a generic news item within clans
public class ClanNewsSeasonRank : ClanNewsGeneralClanUpdate
{
    public ClanNewsSeasonRank()
    {
        this.newsType = NewsItemType.ClanSeasonRank;
    }

    public int rank { get; set; }

    public override string GetMessageContent()
    {
        string errorMsg = StringUtility.GetLocalizedString("clanNewsSeasonRank");
        return string.Format(errorMsg, rank);
    }

    protected override void Parse(JsonObject jsObj)
    {
        base.Parse(jsObj);
        if (jsObj.ContainsKey("rank"))
        {
            this.rank = System.Convert.ToInt32(jsObj["rank"]);
        }
    }
}
