using UnityEngine;

public class currencyBundleData : IUniqueId {
    // general
    public string uniqueID { get; set; }
    public string bundleID { get; set; }
    public string iosbundleID { get; set; }
    public string facebookbundleID { get; set; }
    public string name { get; set; }
    public string currencyPackID { get; set; }
    // UI
    public string iconID { get; set; }
    public int positionIndex { get; set; }
    // special offers
    public string userSegment { get; set; }
    // shop
    public string packagePrice { get; set; }
    public int cashBase { get; set; }
    public string StoreItemID { get; set; }
    public string switchItemID { get; set; }
    public string rewardIDs { get; set; }
    // unused
    public float bonus { get; set; }
    /// <summary>
    /// Gets the bundle ID for the current platform
    /// </summary>
    /// <returns>The bundle ID for the current platform</returns>
    public string GetBundleID()
    {
#if UNITY_IOS
        return this.iosbundleID;
#elif UNITY_ANDROID
        return this.bundleID;
#elif UNITY_FACEBOOK || UNITY_WEBGL
        return this.facebookbundleID;
#else
        Debug.LogError("Write a bundleID.");
        return string.Empty;
#endif
    }
    
    public string localizedTitle { get; set; }

    public string localizedDescription { get; set; }

    public decimal localizedPrice { get; set; }

    public string localizedPriceString { get; set; }

    public string isoCurrencyCode { get; set; }
    
  }
