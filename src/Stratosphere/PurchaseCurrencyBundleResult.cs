/*
 * An AlmeliaResult that carries transactionID, a string, and currencyConsumed, a long.
 */
namespace Stratosphere
{
    public class PurchaseCurrencyBundleResult : AlmeliaResult
    {
        public string transactionID { get; set; }
        public long currencyConsumed { get; set; }
    }
}
