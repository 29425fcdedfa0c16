namespace Stratosphere
{
    /// <summary>
    /// Creates or edits a clan; commandType tells the backend which.
    /// </summary>
    public class UpsertClanRequest : AlmeliaRequest
    {
        public string clanName { get; set; }
        public string clanDesc { get; set; }
        public string commandType { get; set; }
        public int emblemID { get; set; }
        public int minimumTrophies { get; set; }
        public bool isPrivate { get; set; }
    }
}
