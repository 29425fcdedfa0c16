using System;

/// <summary>
/// The game's billing helper: buys a currency bundle from the platform store, has the backend
/// verify the purchase and reports it to analytics. The store behind it is a stand-in that never
/// takes payment, so a purchase fails unpaid unless a test approves it through TestApprovesPurchases.
/// </summary>
public class IAPHelper
{
    private static IAPHelper instance;

    /// <summary>
    /// Test hook, off by default: while set, the store stand-in reports purchases as paid.
    /// </summary>
    public static bool TestApprovesPurchases;

    private bool initialized;

    public static IAPHelper Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new IAPHelper();
            }
            return instance;
        }
    }

    public void Initialize()
    {
        initialized = true;
    }

    /// <summary>
    /// callback gets success, the hard currency received and the transaction id (or the error).
    /// </summary>
    public void Purchase(string productId, Action<bool, int, string> callback)
    {
        if (!initialized || !TestApprovesPurchases)
        {
            callback(false, 0, "Purchase of " + productId + " failed: unpaid");
            return;
        }

        // The store's receipt: the signed purchase data the backend verifies.
        string orderId = Guid.NewGuid().ToString();
        string receipt = Stratosphere.Json.Serialize(new System.Collections.Generic.Dictionary<string, object>
        {
            { "orderId", orderId },
            { "productId", productId },
            { "purchaseTime", JavaScriptDateConverter.Convert(DateTime.UtcNow) }
        });
        BackendManager.Instance.PurchaseCurrencyBundle_Google(productId, receipt, string.Empty, (success, transactionId, currencyReceived) =>
        {
            if (success)
            {
                var bundle = GlobalAppData.instance.currencyBundles.Find(x => x.GetBundleID() == productId);
                GlobalAnalyticsManager.PostIAPTransactionEvent(productId, bundle != null ? bundle.localizedPriceString : string.Empty,
                    bundle != null ? (double)bundle.localizedPrice : 0, bundle != null ? bundle.isoCurrencyCode : string.Empty,
                    (int)currencyReceived, transactionId, receipt, string.Empty);
            }
            callback(success, (int)currencyReceived, success ? transactionId : "Purchase of " + productId + " was not verified");
        });
    }

    /// <summary>
    /// Minor units per unit of a currency (ISO 4217): 100 for most, 1 for currencies without
    /// cents, 1000 for those with three decimals.
    /// </summary>
    public static int GetCurrencyMultiplier(string currencyCode)
    {
        switch (currencyCode)
        {
            case "JPY":
            case "KRW":
            case "VND":
            case "CLP":
            case "ISK":
            case "HUF":
            case "TWD":
            case "IDR":
                return 1;
            case "BHD":
            case "KWD":
            case "OMR":
            case "JOD":
            case "TND":
                return 1000;
            default:
                return 100;
        }
    }
}
