using System;

/// <summary>
/// The game's billing helper: buys a currency bundle from the platform store. The platform store
/// takes no payment, so every purchase fails unpaid.
/// </summary>
public class IAPHelper
{
    private static IAPHelper instance;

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
    /// callback gets success, the hard currency received and the transaction id (or the error). The
    /// store takes no payment, so the callback gets a failure.
    /// </summary>
    public void Purchase(string productId, Action<bool, int, string> callback)
    {
        callback(false, 0, "Purchase of " + productId + " failed: unpaid");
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
