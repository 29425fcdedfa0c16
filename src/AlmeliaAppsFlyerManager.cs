/*
 * Wraps the AppsFlyer SDK: Initialize configures it and requests conversion data, and every post
 * method returns silently until that has run.
 */
using     System.Collections.Generic;

using UnityEngine;


public class AlmeliaAppsFlyerManager {
    private static bool IsInitialized{ get; set; }

	public static void Initialize()
	{
		// Readiness is flagged before requesting conversion data, which HandleConversionData would
		// otherwise skip.
		AppsFlyer.setIsDebug(true);
		AppsFlyer.init("YOUR_APPSFLYER_DEV_KEY");
		AppsFlyer.setGCMProjectNumber("YOUR_GCM_PROJECT_NUMBER");
		AppsFlyer.setAppID("YOUR_APP_ID");
        IsInitialized = true;
                
        HandleConversionData();

	}	

	public static void HandleConversionData(){
		if (!IsInitialized)
			return;

		AppsFlyer.loadConversionData("AppsFlyerTrackerCallbacks");
	}	
    
	public static void PostIAPTransactionEvent(string productID, string localizedPriceString, string realCurrencyType, int currencyReceived, string transactionID, string transactionReceipt, string transactionReceiptSignature)
    {
        if (!IsInitialized)
			return;
        
		// Only currency, revenue as the localized price string and a fixed quantity of 1 are sent.
		Dictionary<string, string> eventValue = new Dictionary<string, string>();
        eventValue.Add ("af_currency", realCurrencyType);
		eventValue.Add ("af_revenue", localizedPriceString);
		eventValue.Add ("af_quantity", "1");
		AppsFlyer.trackRichEvent ("af_purchase", eventValue);
    }

    public static void PostNewUserFlow(float combinedStep)
    {
        if (!IsInitialized)
			return;

        Dictionary<string, string> eventValue = new Dictionary<string, string>();

        // The step value becomes part of the event name, so each step is tracked as a separate
        // event with no parameters.
        AppsFlyer.trackRichEvent("af_newUserFlow_sub_" + combinedStep, eventValue);
    }

    public static void PostNewArena(int newArena)
    {
        if (!IsInitialized)
            return;

        Dictionary<string, string> eventValue = new Dictionary<string, string>();
        eventValue.Add("arena", newArena.ToString());
        // Arena 4, for example, is posted as af_newArena_4 with arena = "4".
        AppsFlyer.trackRichEvent("af_newArena_" + newArena, eventValue);
    }

    public static void RegisterUninstall(byte[] token)
    {
        if (!IsInitialized)
            return;

    }
}
