namespace Stratosphere
{
    /// <summary>
    /// The WWW transport of AlmeliaAPI. This build has no Stratosphere server (the game's backend
    /// is reached through GameSparks), so every call fails through its error callback and no
    /// session key is ever issued.
    /// </summary>
    public class AlmeliaWWW : IAlmeliaHttp
    {
        public void InitializeHttp()
        {
        }

        public string GetAuthKey()
        {
            return null;
        }

        public void MakeApiCall(RequestContainer reqContainer)
        {
            if (reqContainer.ErrorCallback != null)
            {
                reqContainer.ErrorCallback("AlmeliaWWW: no server to call at " + reqContainer.FullUrl);
            }
        }
    }
}
