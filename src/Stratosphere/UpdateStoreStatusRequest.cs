namespace Stratosphere
{
    /// <summary>
    /// Records the purchase of amount cards of cardID in the daily store.
    /// </summary>
    public class UpdateStoreStatusRequest : AlmeliaRequest
    {
        public string localDate { get; set; }
        public string cardID { get; set; }
        public int amount { get; set; }
    }
}
