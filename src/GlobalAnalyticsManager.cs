/*
 * Persistent singleton that fans analytics events out to the DeltaDNA and AppsFlyer managers and
 * the backend. New-user-flow progress is folded into one float step, and only steps above the
 * highest already seen, kept in PlayerPrefs across sessions, are posted. The static posting
 * methods dereference Instance, so a GlobalAnalyticsManager must have woken before they are
 * called.
 */
using UnityEngine;

using SimpleJSON;
using UnityEngine.Networking;

public class GlobalAnalyticsManager : MonoBehaviour
{
    public static string AdvertisingID { get; set; }

	private static GlobalAnalyticsManager Instance;

    private float highestNufStep;

    public void Awake()
	{
        //Advertising ID
        GetAdvertisingID(adID => 
            {
                AdvertisingID = adID;
            }
        );

        if (Instance == null)
		{
			Instance = this;
			DontDestroyOnLoad(gameObject);
		}
		else
		{
			Destroy(gameObject);
		}
        // Restores the saved highest step; PlayerPrefs returns 0 when none is stored.
        if (highestNufStep == 0) {
            highestNufStep = PlayerPrefs.GetFloat("highestNufStep");
        }
    }

    private void Start()
    {
		// AppsFlyer posts are dropped until its Initialize runs here.
		AlmeliaDDNAManager.Initialize ();
		AlmeliaAppsFlyerManager.Initialize ();
	}

    public static void OnTutorialMatchProgress(int matchNumber, int progressStep, int totalSteps)
    {
        PostMatchNewUserFlow(matchNumber, progressStep, totalSteps);
    }

    public static void OnNewArena(int newArena, bool isUp)
    {
        AlmeliaDDNAManager.OnNewArena(newArena, isUp);
        // Arena drops still go to DeltaDNA, but only promotions reach AppsFlyer.
        if (isUp)
            AlmeliaAppsFlyerManager.PostNewArena(newArena);
    }

    public static void PostIAPTransactionEvent(string productID, string localizedPriceString, double realMoneySpent, string realCurrencyType, int currencyReceived, string transactionID, string transactionReceipt, string transactionReceiptSignature)
    {
        AlmeliaDDNAManager.PostIAPTransactionEvent(productID, realMoneySpent, realCurrencyType, currencyReceived, transactionID, transactionReceipt, transactionReceiptSignature);
        AlmeliaAppsFlyerManager.PostIAPTransactionEvent(productID, localizedPriceString, realCurrencyType, currencyReceived, transactionID, transactionReceipt, transactionReceiptSignature);
    }

    //Post Match NUF Progress
    public static void PostMatchNewUserFlow(int matchNumber, int progressStep, int totalSteps)
    {
        if (progressStep >= 10) //progress step never reaches 10 because that would be 1 match up.
            return;
        // Match steps land on odd whole numbers: match 1 at progress step 3 gives 1*2+1+0.3 = 3.3.
        float combinedNufStep = matchNumber * 2 + 1 + progressStep * .1f;

        PostNewUserFlow(matchNumber, progressStep, combinedNufStep);
    }

    //Post Menu NUF Progress
    public static void PostMenuNewUserFlow(int matchNumber, int progressStep)
    {
        if (progressStep >= 10) //progress step never reaches 10 because that would be 1 match up.
            return;
        // Menu steps use the match number directly: match 2 at step 4 gives 2.4.
        float combinedNufStep = matchNumber + progressStep * .1f;

        PostNewUserFlow(matchNumber, progressStep, combinedNufStep);
    }

    private static void PostNewUserFlow(int matchNumber, int progressStep, float combinedNufStep)
    {
        // Equal or lower steps are ignored, so replays and out-of-order calls post nothing.
        if (combinedNufStep <= Instance.highestNufStep)
        {
            Debug.Log("THERE WAS A LOWER NUF STEP THAN THIS: " + combinedNufStep);
            return;
        }
        Debug.Log("New Nuf Step: " + combinedNufStep);
        AlmeliaDDNAManager.PostNewUserFlow(combinedNufStep);
        AlmeliaAppsFlyerManager.PostNewUserFlow(combinedNufStep);
        Instance.sendPlayerBehaviorData(matchNumber, progressStep, combinedNufStep);
        
        // Saved after posting so the next session resumes from this step.
        Instance.highestNufStep = combinedNufStep;
        PlayerPrefs.SetFloat("highestNufStep", Instance.highestNufStep);
    }

    void sendPlayerBehaviorData(int MatchNumber, int progressStep, float combinedNufStep)
    {
        // Tags the backend record with the TutorialMap group, which is A when no assignment was
        // received.
        BackendAPIWrapper.SendPlayerBehaviorData (new Stratosphere.PlayerBehaviorRequest ()  
        {
            nufMatch = MatchNumber,
            nufProgressStep = progressStep,
            combinedNufStep = combinedNufStep,
            abTestGroup= ABTestManager.GetTestGroup(ABTestManager.TestType.TutorialMap).ToString(),
        });
    }

    private void GetAdvertisingID(System.Action<string> callback)
    {
        Application.RequestAdvertisingIdentifierAsync
        (
            delegate (string advertisingId, bool trackingEnabled, string errorMsg)
            {
                Debug.LogFormat("[SSLog] Advertisingid:{0}, trackingEnabled:{1}, errorMsg:{2}", advertisingId, trackingEnabled, errorMsg);
                // The ID is forwarded whether or not tracking is enabled or an error was reported.
                callback(advertisingId);
            }
        );
    }
}
