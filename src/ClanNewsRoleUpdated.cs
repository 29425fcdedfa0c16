using UnityEngine;
using SimpleJson;

//! \brief Represents a generic news item, if some clan role has changed
public class ClanNewsRoleUpdated : ClanNewsGeneralClanUpdate
{
    public ClanNewsRoleUpdated()
    {
        this.newsType = NewsItemType.ClanRoleUpdated;
    }

	/// <summary>
	/// The playerID who's role is updated
	/// </summary>
	public string playerID { get; set; }

	/// <summary>
	/// The playername who's role is updated
	/// </summary>
	public string playerName { get; set; }

	/// <summary>
	/// The new role for the player
	/// </summary>
	public ClanRoleType newRole { get; set; }

	/// <summary>
	/// If the player role was promoted or demoted
	/// </summary>
	public bool isPromoted { get; set; }

	/// <summary>
	/// Get the content of the news item
	/// </summary>
	public override string GetMessageContent()
	{
		// Promotion and demotion differ only in the format key; both take the player name and role
		// text.
		string key = this.isPromoted ? "clanNewsPromoted" : "clanNewsDemoted";
		string format = StringUtility.GetLocalizedString(key);
		string role = StringUtility.GetLocalizedString("memberRank" + ((int)this.newRole).ToString());
		return string.Format(format, this.playerName, role);
	}

    /// <summary>
    /// Reads from the server information about the news item.
    /// </summary>
    /// <param name="jsObj"></param>
	protected override void Parse(JsonObject jsObj)
	 {
		 base.Parse(jsObj);
		 if (jsObj.ContainsKey("playerID"))
		 {
			 this.playerID = jsObj["playerID"] as string;
		 }
		 if(jsObj.ContainsKey("playerName"))
		 {
			 this.playerName = jsObj["playerName"] as string;
		 }
		 if(jsObj.ContainsKey("newRole"))
		 {
			 // The role arrives as an int and is cast without a range check; an unknown value
			 // gives a memberRank key that may be missing.
			 this.newRole = (ClanRoleType)System.Convert.ToInt32(jsObj["newRole"]);
		 }
		 if (jsObj.ContainsKey("isPromoted"))
		 {
			 // Convert.ToBoolean accepts a bool or the text "true" or "false"; other text throws.
			 this.isPromoted = System.Convert.ToBoolean(jsObj["isPromoted"]);
		 }
	}
}
