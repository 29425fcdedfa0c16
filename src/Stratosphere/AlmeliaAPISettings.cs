namespace Stratosphere
{
    /// <summary>
    /// Manage the settings about the API
    /// </summary>
    public class AlmeliaAPISettings
    {
        ///<summary>The base URL we append to any API Endpoint to get a full API request URL.</summary>
        public static string BaseUrl { get; set; }

        public static string GetFullUrl(string apiCall)
        {
            // Plain concatenation, so BaseUrl must supply any separator the endpoint lacks.
            return BaseUrl + apiCall;
        }
    }
}
