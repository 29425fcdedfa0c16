namespace Stratosphere
{
    public static class Util
    {
        /// <summary>
        /// Serializer options for API results; MiniJsonInstance needs none, so this is a plain marker.
        /// </summary>
        public static readonly object ApiSerializerStrategy = new object();
    }
}
