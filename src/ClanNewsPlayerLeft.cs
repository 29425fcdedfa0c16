using UnityEngine;
using SimpleJson;

//! \brief Represents a generic news item within clans
public class ClanNewsPlayerLeft : ClanNewsGeneralClanUpdate
{

    /// <summary>
    /// Same layout as ClanNewsPlayerJoined, with a different type and text key.
    /// </summary>
    public ClanNewsPlayerLeft()
    {
        this.newsType   =   NewsItemType.ClanPlayerLeft;
    }

/// <summary>
/// The playername leaving the clan.
/// </summary>
	public string playerName { get; set; }

    /// <summary>
    /// Retrieves the ClanNewsPlayerLeft as a string.
    /// </summary>
    /// <returns>A localised string describing the event of a player leaving the clan.</returns>
	public override string GetMessageContent()
    {
        string result = string.Empty;
        string errorMsg = StringUtility.GetLocalizedString("clanNewsPlayerLeft");
        result = string.Format(errorMsg, playerName);
        return result;
    }
    
    protected override void Parse(JsonObject jsObj)
    {
        base.Parse(jsObj);
        if (jsObj.ContainsKey("playerName"))
        {
            this.playerName = jsObj["playerName"] as string;
        }
    }
}
