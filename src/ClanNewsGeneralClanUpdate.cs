/*
 * Base clan news item that reads optional clanData and clanDataDiff objects from JSON and builds a
 * localized text from the diff. Deserialize turns a JSON string into an object and passes it to
 * the virtual Parse. Subclasses override Parse and call base.Parse first, so these two fields are
 * read before their own keys.
 */
using UnityEngine;
using SimpleJson;
using Stratosphere;
public class ClanNewsGeneralClanUpdate : NewsItem
{	
    public ClanNewsGeneralClanUpdate()
	{
		this.newsType	=	NewsItemType.ClanUpdate;
        this.isSystemMessage = true;
	}
    /// <summary>
    /// das verwendende Objekt wird als Clandata verwendet
    /// </summary>
    public JsonObject jsClanData { get; set; }
    /// <summary>
    /// das verwendende Objekt wird als ClandataDiff verwendet
    /// </summary>
    public JsonObject jsClanDataDiff { get; set; }


    public ClanNewsGeneralClanUpdate Deserialize(string jsonString)
    {
		var jsObj	=	JsonWrapper.DeserializeObject<JsonObject>(jsonString);
        // Returns this, so a caller can construct and fill an instance in one expression.
        Parse(jsObj);
        return this;
    }

    protected virtual void Parse(JsonObject jsObj)
    {
        if (jsObj.ContainsKey("clanData"))
        {
            this.jsClanData  = jsObj["clanData"] as JsonObject;
        }
        if (jsObj.ContainsKey("clanDataDiff"))
        {
            this.jsClanDataDiff = jsObj["clanDataDiff"] as JsonObject;
        }
    }
    
    public override string GetMessageContent()
    {
        string result=string.Empty;
        // Without a diff there is nothing to report, and the result is an empty string.
        if (jsClanDataDiff == null)
        {
            return result;
        }
        if (jsClanDataDiff.ContainsKey("clanXP"))
        {
            string errorMsg = StringUtility.GetLocalizedString("clanNewsGainedXP");
            // A missing localization skips only this part. XP text comes before currency text; a
            // diff holding only clanXP 50 yields just the XP template formatted with 50.
            if (!string.IsNullOrEmpty(errorMsg))
            {
                int i = System.Convert.ToInt32(jsClanDataDiff["clanXP"]);
                errorMsg = string.Format(errorMsg, i);
				result += errorMsg;
            }
        }
        if (jsClanDataDiff.ContainsKey("clanCurrency"))
        {
            string errorMsg = StringUtility.GetLocalizedString("clanNewsGainedGold");
            if (!string.IsNullOrEmpty(errorMsg))
            {
                int i = System.Convert.ToInt32(jsClanDataDiff["clanCurrency"]);
                errorMsg = string.Format(errorMsg, i);
				result += errorMsg;
            }
        }

        return result;
    }
    
}
