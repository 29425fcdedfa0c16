using UnityEngine;
using SimpleJson;

/// <summary>
/// Represents a general news item for a farm upgrade
/// </summary>
public class ClanNewsFarmUpgraded : ClanNewsFarmUpdate
{
    public ClanNewsFarmUpgraded()
    {
        newsType = NewsItemType.ClanFarmUpgraded;
        this.isSystemMessage = true;
    }

    /// <summary>
    /// The harvest timer, if the upgrade completed and a harvest event occured
    /// </summary>
    public string harvestTimer { get; set; }

    /// <summary>
    /// The new level of the farm
    /// </summary>
    public int newLevel { get; set; }

    /// <summary>
    /// base.Parse runs first so that farmID and the clan data are filled before the upgrade fields.
    /// </summary>
    protected override void Parse(JsonObject jsObj)
    {
        base.Parse(jsObj);
        if(jsObj.ContainsKey("harvestTimer"))
        {
            this.harvestTimer = jsObj["harvestTimer"] as string;
        }

        if (jsObj.ContainsKey("newLevel"))
        {
            this.newLevel = System.Convert.ToInt32(jsObj["newLevel"]);
        }
    }

    /// <summary>
    /// Retrieves the content of the news item as text
    /// </summary>
    /// <returns></returns>
    public override string GetMessageContent()
    {
        string content = null;
        // Returns null, not an empty string, when the upgrade is unfinished or the farm is
        // unknown; callers must handle null.
        if(newLevel > 0)
        {
            // only if the upgrade completed we have a new level: write an message
            string format = StringUtility.GetLocalizedString("clanNewsBuildingUpgraded");
            // The lookup relies on ClanData.Current being set.
            ClanFarmData farmData = ClanData.Current.GetFarmDataByFarmID(farmID);
            if(farmData != null)
            {
                string farmName = farmData.GetLocalisedFarmName();
                content = string.Format(format, farmName, newLevel);
            }
        }
        return content;
    }

}
