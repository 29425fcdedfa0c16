namespace Stratosphere
{
    /// <summary>
    /// A Google Play purchase for the backend to verify: the signed purchase data and its signature.
    /// </summary>
    public class PurchaseCurrencyBundle_GoogleRequest : AlmeliaRequest
    {
        public string bundleID { get; set; }
        public string iapData { get; set; }
        public string iapSignature { get; set; }
    }
}
