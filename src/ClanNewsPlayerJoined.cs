using UnityEngine;
using SimpleJson;

//! \brief Represents a generic news item within clans
public class ClanNewsPlayerJoined : ClanNewsGeneralClanUpdate
{

    /// <summary>
    /// Keeps the type set by the base constructor overwritten; isSystemMessage stays true.
    /// </summary>
    public ClanNewsPlayerJoined()
    {
        this.newsType   =   NewsItemType.ClanPlayerJoined;
    }

    /// <summary>
    /// The playername joining the clan.
    /// </summary>
    public string playerName { get; set; }

    /// <summary>
    /// Retrieves the ClanNewsPlayerJoined as a string.
    /// </summary>
    /// <returns>A localised string describing the event of a player joining the clan.</returns>
    public override string GetMessageContent()
    {
        string result = string.Empty;
        // If playerName was never in the JSON, the text is formatted with an empty name.
        string errorMsg = StringUtility.GetLocalizedString("clanNewsPlayerJoined");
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
