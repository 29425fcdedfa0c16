/*
 * Parses a clan donation news entry from JSON and turns it into a localized message that names the
 * donating player and the donated amount.
 */
using UnityEngine;
using SimpleJson;

//! \brief Represents a generic news item within clans
public class ClanNewsDonation : ClanNewsGeneralClanUpdate {

    public string playerID;
    public string playerName;
    public int amount;

	public ClanNewsDonation ()
	{
		// ClanNewsGeneralClanUpdate sets NewsItemType.ClanUpdate as type, we want ClanDonation
		this.newsType = NewsItemType.ClanDonation;
	}

    public override string GetMessageContent()
    {
        string errorMsg = StringUtility.GetLocalizedString("clanNewsDonation");
        return string.Format(errorMsg, playerName, amount);
    }
    
    protected override void Parse(JsonObject jsObj)
    {
        base.Parse(jsObj);
        playerID = jsObj.GetValueOrNull("playerID") as string;
        playerName = jsObj.GetValueOrNull("playerName") as string;
        // When the key is absent, amount keeps its default of 0. Convert.ToInt32 accepts either a
        // boxed number or a numeric string from the JSON.
        if ( jsObj.ContainsKey("amount") )
        {
            this.amount = System.Convert.ToInt32(jsObj["amount"]);
        }
    }
}
