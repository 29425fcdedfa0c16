/*
 * Static bridge that reports gameplay, economy, clan, social and tutorial happenings to the
 * DeltaDNA SDK as named GameEvents. Initialize must run first. It configures the shared
 * DDNA.Instance, starts the SDK and, when no user ID was stored before start, records a newPlayer
 * event. Public On* handlers, called from game systems, pass their arguments to private Post*
 * methods. Each Post* logs the event name, builds a GameEvent, usually adds the common player
 * snapshot from AddDefaultUserInfo and its own parameters, then hands the event to RecordEvent.
 * Purchase events carry a GUID transactionID, which lets a chest's transaction and openChest
 * events be linked.
 */
using System;
using UnityEngine;
using DeltaDNA;

public class AlmeliaDDNAManager
{
    public static void Initialize()
    {
        // The isInitialized flag makes repeat calls do nothing. It is set only at the very end,
        // after StartSDK and the optional newPlayer event.
        if (!isInitialized)
        {
            string eventSecretKey = "DDNA_ENVIRONMENT_KEY";
            // All configuration, including the client version string that PostNewUserFlow later
            // echoes, is applied before StartSDK is called.
            DDNA.Instance.ClientVersion = GameVersion.GetGameVersionString();
            DDNA.Instance.UseCollectTimestamp(true);
            DDNA.Instance.Settings.UseEventStore = false;
            // The SDK's own first-run new-player event is switched off. This class records its own
            // newPlayer event below, carrying country and advertising ID.
            DDNA.Instance.Settings.OnFirstRunSendNewPlayerEvent = false;
            // UserID is read before StartSDK, and an empty value marks this launch as a new user.
            // IsNewUser is never reset, so it stays true for the rest of the process.
            if (string.IsNullOrEmpty(DDNA.Instance.UserID))
            {
                IsNewUser = true;
            }
            DDNA.Instance.StartSDK(eventSecretKey, "https://collectENVIRONMENT_ID.deltadna.net/collect/api",
                                                    "https://engageENVIRONMENT_ID.deltadna.net");
            // The newPlayer event is recorded only after StartSDK, and only when the check above
            // found no user ID.
            if (IsNewUser)
            {
                PostNewPlayerEvent();
            }

            isInitialized = true;
        }
    }

    private static void InitializeEngagement()
    {
        ABTestManager.Initialize((success) =>
        {
        });
    }

    /// <summary>
    /// Console trace for each outgoing event, using the same [SSLog] prefix as the other log lines
    /// in this class.
    /// </summary>
    private static void LogEventName(string eventName)
    {
        Debug.LogFormat("[SSLog] Sending DDNA {0} event", eventName);
    }

    /// <summary>
    /// Completion of the achievement data collection is reported as a loginSuccess event.
    /// </summary>
    public static void AchievementDataCollectorHandler_OnDataCollected()
    {
        PostLoginSuccess();
    }

    public static void AchievementDataCollectorHandler_OnAchievementCompleted(string achievementID, int step)
    {
        PostAchievementReached(achievementID, step);
    }

    public static void OnCollectCardUpgrade(string cardID, int xpGained, int newCardLevel)
    {
        PostUpgradeEnded(cardID, xpGained, newCardLevel);
    }

    public static void OnMatchBegan()
    {
        // Nothing is sent while GameManager.DEBUG_TutorialFinished is false.
        if(GameManager.DEBUG_TutorialFinished)
        {
            PostMatchBegin();
        }
    }

    public static void OnMatchEnded(int player1Points, int player2Points)
    {
        // Besides the tutorial gate, replayed matches are excluded. The success value sent is
        // taken from GameManager.LastMatchResult inside AddMatchResultInfo.
        if (GameManager.DEBUG_TutorialFinished && !GameManager.Instance.CurrentMatchConfig.IsReplay)
        {
            PostMatchEnd();
        }
    }

    public static void OnLevelUp(int newLevel)
    {
        PostLevelUpEvent(newLevel);
    }

    public static void OnNewArena(int newArena, bool isUp)
    {
        PostNewArenaEvent(newArena, isUp);
    }

    public static void OnClanCreated(string clanID, string clanName, int clanIconID)
    {
        PostCreatedClanEvent(clanID, clanName, clanIconID);
    }

    public static void OnClanJoined(string clanID)
    {
        PostJoinedClanEvent(clanID);
    }

    public static void OnClanLeft(string clanID)
    {
        PostLeftClanEvent(clanID);
    }

    public static void OnSocialConnected(string socialNetworkType, string socialNetworkID)
    {
        PostSocialConnectedEvent(socialNetworkType, socialNetworkID);
    }

    public static void OnTutorialMatchStarted(string missionID)
    {
        PostTutorialMatchBegin(missionID);
    }

    public static void OnTutorialMatchEnded(string missionID, bool matchWon)
    {
        PostTutorialMatchEnd(missionID, matchWon);
    }

    /// <summary>
    /// Records a real-money purchase as a transaction event. The hard currency granted goes into
    /// productsReceived and the price paid into productsSpent.
    /// </summary>
    public static void PostIAPTransactionEvent(string productID, double realMoneySpent, string realCurrencyType, int currencyReceived, string transactionID,
                                               string transactionReceipt, string transactionReceiptSignature)
    {
        LogEventName("transaction");
        var tEvent = new GameEvent("transaction");
        AddDefaultUserInfo(tEvent);
        tEvent.AddParam("productID", productID)
            .AddParam("transactionID", transactionID)
            .AddParam("transactionReceipt", transactionReceipt)
            .AddParam("transactionType", "PURCHASE")
            .AddParam("transactionName", "Buying Currency Bundle");

        // transactionServer is added only on Android and iPhone builds. On any other platform the
        // event is sent without it.
        if (Application.platform == RuntimePlatform.Android)
        {
            tEvent.AddParam("transactionServer", "GOOGLE");
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            tEvent.AddParam("transactionServer", "APPLE");
        }

        // Add the products received
        Product productsReceived = new Product();
        // The amount received is always hard currency, whatever productID was bought.
        productsReceived.AddVirtualCurrency("hardCurrency", "GRIND", currencyReceived);
        tEvent.AddParam("productsReceived", productsReceived);

        // Adding the products spent
        Product productsSpent = new Product();
        // The price is multiplied by the currency's multiplier from IAPHelper, and the int cast
        // truncates toward zero. For example, 4.99 with a multiplier of 100 gives 499, and 2.5
        // with a multiplier of 1 gives 2.
        var realCurrencyMultiplier = Convert.ToDouble(IAPHelper.GetCurrencyMultiplier(realCurrencyType));
        var realMoneySpentInt = Convert.ToDouble(realMoneySpent);
        var realSpent = realCurrencyMultiplier * realMoneySpentInt;
        productsSpent.SetRealCurrency(realCurrencyType, (int)realSpent);
        tEvent.AddParam("productsSpent", productsSpent);

        DDNA.Instance.RecordEvent(tEvent);
    }

    /// <summary>
    /// Records two events that share one new transaction ID. The first is a transaction event
    /// describing the chest's contents and cost, and the second is an openChest event.
    /// </summary>
    public static void PostOpenChestEvent(int costSC, int costHC, luckyBoxInfo lbInfo)
    {
        string transactionID = GenerateTransactionID();
        PostInGamePurchaseEvent("Opening Chest", costSC, costHC, lbInfo, transactionID);

        LogEventName("openChest");
        var openChestEvent = new GameEvent("openChest");
        AddDefaultUserInfo(openChestEvent);
        // A null luckyBoxID is sent as an empty string so the parameter is always present.
        openChestEvent.AddParam("chestID", lbInfo.luckyBoxID ?? string.Empty);
        openChestEvent.AddParam("chestType", lbInfo.slotType.ToString());
        openChestEvent.AddParam("transactionID", transactionID);

        DDNA.Instance.RecordEvent(openChestEvent);
    }

    /// <summary>
    /// A card purchase is recorded with its soft-currency cost only; the hard-currency cost is
    /// passed as 0.
    /// </summary>
    public static void PostBuyCardEvent(int costSC, CardCollectionInfo cardInfo)
    {
        string transactionID = GenerateTransactionID();
        PostInGamePurchaseEvent("Buying Card", costSC, 0, cardInfo, transactionID);
    }

    /// <summary>
    /// Shared builder for in-game currency purchases. A null or empty transactionID is replaced by
    /// a fresh GUID, which is how callers that pass none still get one.
    /// </summary>
    public static void PostInGamePurchaseEvent(string transactionName, int costSC, int costHC, IItemInfo item, string transactionID = null)
    {
        if (string.IsNullOrEmpty(transactionID))
        {
            transactionID = GenerateTransactionID();
        }

        LogEventName("transaction");
        var tEvent = new GameEvent("transaction");
        AddDefaultUserInfo(tEvent);

        // productsReceived is filled only for luckyBoxInfo and CardCollectionInfo. Any other
        // IItemInfo, or a null item, produces a transaction without productsReceived.
        if (item is luckyBoxInfo)
        {
            AddItemInfo(tEvent, item as luckyBoxInfo);
        }
        else if (item is CardCollectionInfo)
        {
            AddItemInfo(tEvent, item as CardCollectionInfo);
        }

        AddInGameTransactionInfo(tEvent, transactionName, costSC, costHC, transactionID);
        DDNA.Instance.RecordEvent(tEvent);
    }

    public static void PostLevelUpEvent(int newLevel)
    {
        LogEventName("levelUp");
        var levelUpEvent = new GameEvent("levelUp");
        AddDefaultUserInfo(levelUpEvent);
        levelUpEvent.AddParam("newLevel", newLevel);
        // newLevel is sent twice: as a number and as its string form. For example, 7 is sent both
        // as 7 and as "7".
        levelUpEvent.AddParam("levelUpName", newLevel.ToString());

        DDNA.Instance.RecordEvent(levelUpEvent);
    }

    private static void PostNewArenaEvent(int newArena, bool isUp)
    {
        LogEventName("newArena");
        var tEvent = new GameEvent("newArena");
        AddDefaultUserInfo(tEvent);
        tEvent.AddParam("newArena", newArena);
        tEvent.AddParam("up", isUp);

        // firstTime stays true when no achievement collector instance exists.
        bool firstTime = true;
        var achievementDataCollectorHandler = AchievementDataCollectorHandler.Instance;
        if (achievementDataCollectorHandler != null)
        {
            // The comparison is strict: with a stored HighestArena of 3, a newArena of 4 gives
            // true and a newArena of 3 gives false.
            int prevMaxArena = achievementDataCollectorHandler.GetCurrentProrgressForElement("HighestArena");
            if (newArena > prevMaxArena)
            {
                firstTime = true;
            }
            else
            {
                firstTime = false;
            }
        }
        tEvent.AddParam("firstTime", firstTime);

        DDNA.Instance.RecordEvent(tEvent);
    }

    private static void PostCreatedClanEvent(string clanID, string clanName, int clanIconID)
    {
        LogEventName("createdClan");
        var tEvent = new GameEvent("createdClan");
        AddDefaultUserInfo(tEvent);
        tEvent.AddParam("clanID", clanID);
        tEvent.AddParam("clanName", clanName);
        tEvent.AddParam("clanIcon", clanIconID);

        DDNA.Instance.RecordEvent(tEvent);
    }

    private static void PostJoinedClanEvent(string clanID)
    {
        LogEventName("joinedClan");
        var tEvent = new GameEvent("joinedClan");
        AddDefaultUserInfo(tEvent);
        tEvent.AddParam("clanID", clanID);

        DDNA.Instance.RecordEvent(tEvent);
    }

    private static void PostLeftClanEvent(string clanID)
    {
        LogEventName("leftClan");
        var tEvent = new GameEvent("leftClan");
        AddDefaultUserInfo(tEvent);
        tEvent.AddParam("clanID", clanID);

        DDNA.Instance.RecordEvent(tEvent);
    }

    private static void PostSocialConnectedEvent(string socialNetworkType, string socialNetworkID)
    {
        LogEventName("socialConnect");
        var tEvent = new GameEvent("socialConnect");
        AddDefaultUserInfo(tEvent);
        tEvent.AddParam("socialNetworkType", socialNetworkType);
        tEvent.AddParam("socialNetworkID", socialNetworkID);

        DDNA.Instance.RecordEvent(tEvent);
    }

    private static void PostTutorialMatchBegin(string missionID)
    {
        LogEventName("tutorialMatchBegin");
        var tEvent = new GameEvent("tutorialMatchBegin");
        // Tutorial events carry no default user info. The mission ID string is turned into an int
        // by AlmeliaUtility.ConvertToInt and sent as tutorialMatchNumber.
        int convertedMissionID = AlmeliaUtility.ConvertToInt(missionID);
        tEvent.AddParam("tutorialMatchNumber", convertedMissionID);

        DDNA.Instance.RecordEvent(tEvent);
    }

    private static void PostTutorialMatchEnd(string missionID, bool matchWon)
    {
        LogEventName("tutorialMatchEnd");
        var tEvent = new GameEvent("tutorialMatchEnd");
        int convertedMissionID = AlmeliaUtility.ConvertToInt(missionID);
        tEvent.AddParam("tutorialMatchNumber", convertedMissionID);
        // success is 1 for a win and -1 for a loss, the same values matchEnd uses, where 0
        // additionally means a draw.
        tEvent.AddParam("success", matchWon ? 1 : -1);

        DDNA.Instance.RecordEvent(tEvent);
    }

    private static void PostNewPlayerEvent()
    {
        // Called only from Initialize. It logs directly rather than through LogEventName and adds
        // no default user info.
        Debug.LogFormat("[SSLog] Sending DDNA {0} event", "newPlayer");
        var tEvent = new GameEvent("newPlayer");

        // Add more default contextual information
        if (ClientInfo.CountryCode != null)
        {
            // userCountry is added only when ClientInfo.CountryCode is not null.
            tEvent.AddParam("userCountry", ClientInfo.CountryCode);
        }
        // The advertising ID is sent as aaid on Android and as idfa on iPhone. It is omitted on
        // other platforms or when it is empty.
        if (!string.IsNullOrEmpty(GlobalAnalyticsManager.AdvertisingID))
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                tEvent.AddParam("aaid", GlobalAnalyticsManager.AdvertisingID);
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                tEvent.AddParam("idfa", GlobalAnalyticsManager.AdvertisingID);
            }
        }

        DDNA.Instance.RecordEvent(tEvent);
    }

    private static void PostLoginSuccess()
    {
        LogEventName("loginSuccess");
        var tEvent = new GameEvent("loginSuccess");
        AddDefaultUserInfo(tEvent);
        // playerProfile is dereferenced here without a null check, so it must already be loaded
        // when data collection completes.
        tEvent.AddParam("serverVersion", GlobalAppData.instance.playerProfile.version.ToString());

        DDNA.Instance.RecordEvent(tEvent);
    }

    private static void PostMatchBegin()
    {
        LogEventName("matchBegin");
        var tEvent = new GameEvent("matchBegin");
        AddDefaultUserInfo(tEvent);
        AddMatchInfo(tEvent);
        DDNA.Instance.RecordEvent(tEvent);
    }

    private static void PostMatchEnd()
    {
        LogEventName("matchEnd");
        var tEvent = new GameEvent("matchEnd");
        AddDefaultUserInfo(tEvent);
        AddMatchInfo(tEvent);
        AddMatchResultInfo(tEvent);
        DDNA.Instance.RecordEvent(tEvent);
    }

    private static void PostAchievementReached(string achievementID, int step)
    {
        LogEventName("achievementReached");
        var tEvent = new GameEvent("achievementReached");
        AddDefaultUserInfo(tEvent);
        tEvent.AddParam("achievementName", achievementID);
        tEvent.AddParam("achievementStep", step);
        DDNA.Instance.RecordEvent(tEvent);
    }

    private static void PostUpgradeEnded(string cardID, int xpGained, int newCardLevel)
    {
        LogEventName("upgradeEnded");
        var tEvent = new GameEvent("upgradeEnded");
        AddDefaultUserInfo(tEvent);
        tEvent.AddParam("cardID", cardID);
        tEvent.AddParam("xpGained", xpGained);
        tEvent.AddParam("newCardLevel", newCardLevel);

        DDNA.Instance.RecordEvent(tEvent);
    }

    /// <summary>
    /// Sends only nufProgress and the client version set in Initialize, without the default user
    /// info.
    /// </summary>
    public static void PostNewUserFlow(float nufProgress)
    {
        LogEventName("newUserFlow");
        var tEvent = new GameEvent("newUserFlow");
        tEvent.AddParam("nufProgress", nufProgress);
        tEvent.AddParam("clientVersion", DDNA.Instance.ClientVersion);
        
        DDNA.Instance.RecordEvent(tEvent);
    }

    public static void PostBuySpecialOffer(string specialOfferId)
    {
        LogEventName("buySpecialOffer");
        var tEvent = new GameEvent("buySpecialOffer");
        AddDefaultUserInfo(tEvent);
        tEvent.AddParam("specialOfferId", specialOfferId);

        DDNA.Instance.RecordEvent(tEvent);
    }

    /// <summary>
    /// Appends the common player snapshot that most events share. Later steps are each independent,
    /// so one missing source drops only its own parameters.
    /// </summary>
    private static void AddDefaultUserInfo(GameEvent gEvent)
    {
        var profileData = GlobalAppData.instance.playerProfile;
        // With no loaded profile nothing at all is added, and the event goes out with only its own
        // parameters.
        if (profileData != null)
        {
            gEvent.AddParam("gameSparksID", profileData.userID);
            gEvent.AddParam("userXP", profileData.xp);
            gEvent.AddParam("medals", profileData.trophies);
            // Currency balances are cast to int before sending.
            gEvent.AddParam("userSC", (int)profileData.softCurrency);
            gEvent.AddParam("userHC", (int)profileData.hardCurrency);
            // A null clanID is sent as an empty string, which marks a player without a clan.
            gEvent.AddParam("currentClanID", profileData.clanID ?? string.Empty);

            var luckyBoxStatus = GlobalAppData.instance.luckyBoxStatus;
            if (luckyBoxStatus != null)
            {
                // isBattleBoxActive is 1 when at least one battle box can be collected, otherwise
                // 0.
                var numCollectableBoxes = luckyBoxStatus.GetCollectableBattleBoxAmount();
                gEvent.AddParam("isBattleBoxActive", numCollectableBoxes > 0 ? 1 : 0);
                // Stars still needed for the next box in steps of 5. A gauge of 7 gives 5 - 2 = 3,
                // while a gauge of 10 gives 5 - 0 = 5, so an exact multiple reports 5 rather than
                // 0.
                gEvent.AddParam("numStarsForBattleBox", 5 - (luckyBoxStatus.GetBattleBoxGauge() % 5));
                gEvent.AddParam("numChestsAvailable", luckyBoxStatus.GetAvailableLootBoxAmount());
            }

            // If the achievement collector is null or not ready, the exception is caught and
            // logged. Parameters added before the failure stay on the event, and userLevel below
            // is still added.
            try
            {
                // Add achievements
                var achievementCollector = AchievementDataCollectorHandler.Instance;

                int hasJoinedClan = achievementCollector.GetCurrentProrgressForElement("JoinedClan");
                // Progress counters become booleans: any value of 1 or more counts as done.
                gEvent.AddParam("hasJoinedClan", hasJoinedClan >= 1);

                int hasFBLinked = achievementCollector.GetCurrentProrgressForElement("FacebookLogin");
                gEvent.AddParam("hasConnectedToFacebook", hasFBLinked >= 1);

                int maxArenaReached = achievementCollector.GetCurrentProrgressForElement("HighestArena");
                gEvent.AddParam("maxArenaReached", maxArenaReached);

                var playerDataCollectorHandler = PlayerDataCollectorHandler.Instance;
                if (playerDataCollectorHandler != null)
                {
                    // Counters are read only when PlayerDataCollectorHandler.Instance exists.
                    // Otherwise these parameters are left out while the achievement values above
                    // are kept.
                    gEvent.AddParam("numMultiplayerMatchesPlayed", playerDataCollectorHandler.GetValueForEntry<int>("numMultiplayerMatchesPlayed"));
                    gEvent.AddParam("numSinglePlayerMatchesPlayed", playerDataCollectorHandler.GetValueForEntry<int>("numSinglePlayerMatchesPlayed"));
                    gEvent.AddParam("numSinglePlayerMissionsCompleted", playerDataCollectorHandler.GetValueForEntry<int>("numSinglePlayerMissionsCompleted"));
                    gEvent.AddParam("numMultiplayerMatchesWon", playerDataCollectorHandler.GetValueForEntry<int>("numMultiplayerMatchesWon"));
                    gEvent.AddParam("numUpgrades", playerDataCollectorHandler.GetValueForEntry<int>("numUpgrades"));
                    // hasSpentHC is true for any counter above 0. numAchievements reads the entry
                    // named numAchievementReached.
                    gEvent.AddParam("hasSpentHC", playerDataCollectorHandler.GetValueForEntry<int>("hasSpentHC") > 0);
                    gEvent.AddParam("numAchievements", playerDataCollectorHandler.GetValueForEntry<int>("numAchievementReached"));
                }
            }
            catch (Exception e)
            {
                Debug.LogErrorFormat("[SSLog] AchievementDataCollectorHandler is not ready. {0}", e.Message);
            }
            // userLevel is added only when GetPlayerLevelInfo returns a value.
            var userLevelInfo = GlobalAppData.instance.GetPlayerLevelInfo();
            if (userLevelInfo != null)
            {
                gEvent.AddParam("userLevel", userLevelInfo.playerLevel);
            }
        }
    }

    /// <summary>
    /// Adds the match context shared by matchBegin and matchEnd: the single-player flag, the active
    /// hand's general, the arena, and the mission when one is set.
    /// </summary>
    private static void AddMatchInfo(GameEvent gEvent)
    {
        gEvent.AddParam("isSinglePlayer", GameManager.IsSinglePlayer);

        var profileData = GlobalAppData.instance.playerProfile;
        // add used general
        try
        {
            // The active hand is looked up by currentHand. If the lookup throws, only general is
            // left out and the remaining parameters are still added.
            var generalID = profileData.hands[profileData.currentHand].generalID;
            gEvent.AddParam("general", generalID ?? string.Empty);
        }
        catch (Exception ex)
        {
            Debug.LogError("[SSLog] exception:" + ex.Message);
        }
        // add used arena
        gEvent.AddParam("arenaLevel", profileData.arenaLevel);

        // if single player, add used missionID/number
        if (GameManager.Instance.CurrentMatchConfig != null && !string.IsNullOrEmpty(GameManager.Instance.CurrentMatchConfig.MissionId))
        {
            // The mission block runs only when the current match config has a non-empty MissionId.
            gEvent.AddParam("missionID", GameManager.Instance.CurrentMatchConfig.MissionId);
            // The same MissionId is sent both as text and as an int produced by
            // AlmeliaUtility.ConvertToInt.
            int missionNumber = AlmeliaUtility.ConvertToInt(GameManager.Instance.CurrentMatchConfig.MissionId);
            gEvent.AddParam("missionNumber", missionNumber);
        }
    }

    private static void AddMatchResultInfo(GameEvent gEvent)
    {
        if (GameManager.Instance.LastMatchResult != null)
        {
            // result stays 0 for Draw and for any other MatchResultType value. When
            // LastMatchResult is null, success is omitted entirely.
            int result = 0; // draw
            switch (GameManager.Instance.LastMatchResult.Result)
            {
                case MatchResultType.Win:
                    // count as won
                    result = 1;
                    break;
                case MatchResultType.Lose:
                    // count as lost
                    result = -1;
                    break;
                case MatchResultType.Draw:
                    // count as draw
                    result = 0;
                    break;
            }
            gEvent.AddParam("success", result);
        }
    }

    private static void AddItemInfo(GameEvent gEvent, luckyBoxInfo lbInfo)
    {
        Product productsReceived = new Product();

        // Add items
        if (lbInfo.cards.Length > 0)
        {
            // Each card in the chest becomes one item using its id and amount.
            foreach (luckyBoxCardInfo card in lbInfo.cards)
            {
                productsReceived.AddItem(card.id, "card", card.amount);
            }
        }

        // Add virtual currencies
        if (lbInfo.hc > 0)
        {
            // Hard and soft currency are listed only when the amount is positive, so a chest
            // without currency sends cards only.
            productsReceived.AddVirtualCurrency("hardCurrency", "GRIND", lbInfo.hc);
        }

        if (lbInfo.sc > 0)
        {
            productsReceived.AddVirtualCurrency("softCurrency", "GRIND", lbInfo.sc);
        }

        // Add 'products received'
        gEvent.AddParam("productsReceived", productsReceived);
    }

    /// <summary>
    /// The bought card is listed with cardInfo.owned as its amount.
    /// </summary>
    private static void AddItemInfo(GameEvent gEvent, CardCollectionInfo cardInfo)
    {
        Product productsReceived = new Product();

        // Add items
        productsReceived.AddItem(cardInfo.uniqueID, "card", cardInfo.owned);

        // Add 'products received'
        gEvent.AddParam("productsReceived", productsReceived);
    }

    /// <summary>
    /// productsSpent always lists both currencies, even when one cost is 0. For example, buying a
    /// card records soft currency at costSC and hard currency at 0.
    /// </summary>
    private static void AddInGameTransactionInfo(GameEvent gEvent, string transactionName, int costSC, int costHC, string transactionID)
    {
        // Add 'products spent'
        gEvent.AddParam("productsSpent", new Product()
            .AddVirtualCurrency("softCurrency", "GRIND", costSC)
            .AddVirtualCurrency("hardCurrency", "GRIND", costHC));

        gEvent.AddParam("transactionID", transactionID);
        gEvent.AddParam("transactionName", transactionName);
        gEvent.AddParam("transactionType", "PURCHASE");
    }

    private static string GenerateTransactionID()
    {
        // Each call returns a new GUID in its default hyphenated form.
        return Guid.NewGuid().ToString();
    }

    /// <summary>
    /// Process-wide flags: isInitialized makes Initialize take effect once, and IsNewUser holds the
    /// result of the user-ID check made before StartSDK.
    /// </summary>
    private static bool isInitialized = false;
    private static bool IsNewUser = false;
}
