/// <summary>
/// Base type for script messages. Deserialize turns JSON into a JsonObject and passes it to the
/// virtual Parse, which reads msgType. Subclasses override Parse to read more fields.
/// </summary>
public class GeneralScriptMessage
{
	public GeneralScriptMessage() {}
	public string msgType { get; set; }
	public GeneralScriptMessage Deserialize(string jsonString)
	{
		SimpleJson.JsonObject jsData = Stratosphere.JsonWrapper.DeserializeObject<SimpleJson.JsonObject>(jsonString);
		Parse(jsData);
		return this;
	}
	public virtual void Parse(SimpleJson.JsonObject jsObj)
	{
		if (jsObj.ContainsKey("msgType"))
			this.msgType			= jsObj["msgType"] as string;
	}
}
