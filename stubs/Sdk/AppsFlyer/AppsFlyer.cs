// Stand-in for the AppsFlyer attribution SDK (outside library): logs what it is given; no conversion data or deep link arrives.
using System.Collections.Generic;
using UnityEngine;

public static class AppsFlyer
{
    public static void setIsDebug(bool isDebug)
    {
        Debug.Log("[AppsFlyer] setIsDebug " + isDebug);
    }

    public static void init(string devKey)
    {
        Debug.Log("[AppsFlyer] init " + devKey);
    }

    public static void setGCMProjectNumber(string projectNumber)
    {
        Debug.Log("[AppsFlyer] setGCMProjectNumber " + projectNumber);
    }

    public static void setAppID(string appId)
    {
        Debug.Log("[AppsFlyer] setAppID " + appId);
    }

    public static void loadConversionData(string callbackObject)
    {
        Debug.Log("[AppsFlyer] loadConversionData to " + callbackObject + ": no install attribution");
    }

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
        List<string> parts = new List<string>();
        foreach (KeyValuePair<string, string> pair in eventValues)
        {
            parts.Add(pair.Key + "=" + pair.Value);
        }
        Debug.Log("[AppsFlyer] trackRichEvent " + eventName + " {" + string.Join(", ", parts) + "}");
    }
}

// The conversion-data receiver; the deep link stays null since no install came through a link.
public static class AppsFlyerTrackerCallbacks
{
    public static string deeplinkPath;
    public static string deeplinkRawString;
}
