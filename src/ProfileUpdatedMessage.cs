/// <summary>
/// Profile-update script message; Parse adds the profileData JSON object after the base reads
/// msgType.
/// </summary>
public class ProfileUpdatedMessage : GeneralScriptMessage
{
    public ProfileUpdatedMessage() { }

    public SimpleJson.JsonObject jsProfileData { get; set; }


    public override void Parse(SimpleJson.JsonObject jsObj)
    {
        base.Parse(jsObj);
        if (jsObj.ContainsKey("profileData"))
            this.jsProfileData = jsObj["profileData"] as SimpleJson.JsonObject;
    }
}
