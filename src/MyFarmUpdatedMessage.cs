public class MyFarmUpdatedMessage : GeneralScriptMessage
{
    public MyFarmUpdatedMessage() { }

    public string harvestTimer { get; private set; }

    public SimpleJson.JsonObject jsFarmData { get; private set; }

    /// <summary>
    /// Runs the base parse first so msgType is filled before the farm-specific fields.
    /// </summary>
    public override void Parse(SimpleJson.JsonObject jsObj)
    {
        base.Parse(jsObj);
        // A key whose value is not an object gives null here rather than an exception.
        if (jsObj.ContainsKey("farmData"))
            this.jsFarmData = jsObj["farmData"] as SimpleJson.JsonObject;
        if (jsObj.ContainsKey("harvestTimer"))
            this.harvestTimer = jsObj["harvestTimer"] as string;
    }
}
