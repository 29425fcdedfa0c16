namespace Stratosphere
{
    /// <summary>
    /// An App Store purchase for the backend to verify by its receipt.
    /// </summary>
    public class PurchaseCurrencyBundle_iOSRequest : AlmeliaRequest
    {
        public string bundleID { get; set; }
        public string receipt { get; set; }
        public bool isSandbox { get; set; }
    }
}
