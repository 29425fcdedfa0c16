namespace Stratosphere
{
    /// <summary>
    /// The game's JSON entry point; it hands every call to the serializer in use (MiniJsonInstance).
    /// </summary>
    public static class JsonWrapper
    {
        private static readonly ISerializer serializer = new MiniJsonInstance();

        public static T DeserializeObject<T>(string json) where T : new()
        {
            return serializer.DeserializeObject<T>(json);
        }

        public static T DeserializeObject<T>(string json, object jsonSerializerStrategy) where T : new()
        {
            return serializer.DeserializeObject<T>(json, jsonSerializerStrategy);
        }

        public static string SerializeObject(object json)
        {
            return serializer.SerializeObject(json);
        }
    }
}
