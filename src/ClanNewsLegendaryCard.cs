using UnityEngine;
using SimpleJson;

//! \brief Represents a generic news item within clans
public class ClanNewsLegendaryCard : ClanNewsGeneralClanUpdate
{
    public ClanNewsLegendaryCard()
    {
        this.newsType = NewsItemType.ClanLegendaryCard;
    }

    /// <summary>
    /// The player who found the card.
    /// </summary>
    public string playerID { get; set; }

    /// <summary>
    /// The playername who found the card.
    /// </summary>
    public string playerName { get; set; }

    /// <summary>
    /// ID of the legendary card the user found in his battlebox.
    /// </summary>
    public string idCard { get; set; }

    public override string GetMessageContent()
    {
        string format = "clanNewsFoundLegendary";
        string errorMsg = StringUtility.GetLocalizedString(format);
        // The card name key is the card id plus "_name".
        string cardName = StringUtility.GetLocalizedString(this.idCard + "_name");
        return string.Format(errorMsg, this.playerName, cardName);
    }

    protected override void Parse(JsonObject jsObj)
    {
        base.Parse(jsObj);
        if (jsObj.ContainsKey("playerID"))
        {
            this.playerID = jsObj["playerID"] as string;
        }
        if (jsObj.ContainsKey("playerName"))
        {
            this.playerName = jsObj["playerName"] as string;
        }
        if (jsObj.ContainsKey("idCard"))
        {
            this.idCard = jsObj["idCard"] as string;
        }
    }
}
