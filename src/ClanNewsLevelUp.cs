/*
 * Clan level-up news item that reads newLevel from JSON, on top of the base clan data, and formats
 * it into the ClanMsgLevelUp localized text.
 */
using UnityEngine;
using SimpleJson;

//! \brief Represents a generic news item within clans
public class ClanNewsLevelUp : ClanNewsGeneralClanUpdate
{
    public ClanNewsLevelUp()
    {
        this.newsType = NewsItemType.ClanLevelUp;
        this.isSystemMessage = true;
    }

    public int newLevel { get; set; }

    public override string GetMessageContent()
    {
        string errorMsg = StringUtility.GetLocalizedString("ClanMsgLevelUp");
        return string.Format(errorMsg, newLevel);
    }
    
    protected override void Parse(JsonObject jsObj)
    {
        base.Parse(jsObj);
        // newLevel stays 0 when the key is missing, and the message then shows 0.
        if ( jsObj.ContainsKey("newLevel") )
        {
            this.newLevel   =   System.Convert.ToInt32(jsObj["newLevel"]);
        }
    }
}
