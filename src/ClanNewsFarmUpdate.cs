using UnityEngine;
using SimpleJson;

/// <summary>
/// Represents a news item, for a farm update, base class (don't instantiate this?)
/// </summary>
public class ClanNewsFarmUpdate : ClanNewsGeneralClanUpdate
{
    /// <summary>
    /// Sets the type after the base constructor, so subclasses must set their own type again.
    /// </summary>
    public ClanNewsFarmUpdate()
    {
        newsType = NewsItemType.ClanFarmUpdate;
        this.isSystemMessage = true;
    }

    /// <summary>
    /// The farmID the update references
    /// </summary>
    public string farmID { get; set; }

    /// <summary>
    /// farmID is read only when present, so a missing key leaves the previous value.
    /// </summary>
    protected override void  Parse(JsonObject jsObj)
    {
        base.Parse(jsObj);
        if (jsObj.ContainsKey("farmID"))
            farmID = jsObj["farmID"] as string;
    }

}
