/*
 * Holds the game's downloaded configuration tables and the signed-in player's profile in one
 * persistent singleton, and passes gameplay, store and clan requests on to the backend manager.
 * Awake sets up the singleton, reads saved preferences and subscribes to clan news, script
 * messages and backend error messages. PrepareGameData must finish before any lookup table is
 * used: LoadAllGameData fills each list from an asset bundle JSON file, builds case-insensitive
 * dictionaries and the per-rarity upgrade table, sets status to Ready and raises OnDataReady.
 * Server-pushed profile and clan updates are copied into playerProfile and ClanData.Current. Time
 * helpers add offsets from DownloadServerTime to the device clock, and the pause handler uses them
 * to decide whether to run a registered callback on resume.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Xml.Serialization;
using System.IO;
using Stratosphere;
using Raygun4Unity;

using ExitGames.Client.Photon;
using static LuckyBox;
using MisaLio;
using UnityEngine.Networking;

public class GlobalAppData : MonoBehaviour
{
    public const string skippedTutorialPrefID = "SkippedTutorial";

    /// <summary>
    /// Starts with an empty handler so raising it with no subscribers never throws. LoadAllGameData
    /// raises it after status is Ready and every dictionary has been built.
    /// </summary>
    public event Action OnDataReady = () => { };
    /// <summary>
    /// Raised by updateArenaLevel with the new arena number. The flag is true for a promotion past
    /// the highest arena recorded for achievements, and false for any demotion.
    /// </summary>
    public event Action<int, bool> OnNewArena = (int newArena, bool isUp) => { };

    /// <summary>
    /// A plain delegate field that stays null until someone assigns it, so it is null-checked
    /// before use. OnClanMessage calls it when this player is kicked while not on the clan screen.
    /// </summary>
    public Action OnKickedOutOfClan;
    /// <summary>
    /// NotifyClanUpdate calls it after ClanData.Current has been patched, so handlers already see
    /// the new values.
    /// </summary>
    public Action<ClanNewsGeneralClanUpdate> OnClanChanges;

    /// <summary>
    /// Set by the first object to run Awake. OnDestroy clears it only when that same object is
    /// destroyed.
    /// </summary>
    public static GlobalAppData instance = null;
    /// <summary>
    /// Moves from NotReady to Downloaded once every file is parsed, and to Ready once the
    /// dictionaries and upgrade table exist. PrepareGameData skips loading only when it is Ready.
    /// </summary>
    public DataStatus status = DataStatus.NotReady;

    /// <summary>
    /// Set at the start of PurchaseStoreCards and cleared on every response path. While it is true,
    /// further purchase calls return at once and never call their callback.
    /// </summary>
    public bool CurrentlyPurchasingCard = false;

    #region AppPause
    /// <summary>
    /// While this is null, HandleRestartApp does nothing on pause or resume.
    /// </summary>
    Action ReturnFromAppPauseCallback;
    /// <summary>
    /// Seconds the app must stay paused before ReturnFromAppPauseCallback runs on resume.
    /// </summary>
    float MinimumPauseTimeBeforeCallingAction;
    /// <summary>
    /// Default wait used when SetAppReturnFromPauseAction receives -1.
    /// </summary>
    const float RESTART_APP_TIMER = 60f;
    #endregion

    #region Version Control
    /// <summary>
    /// PlayerPrefs key for the highest client version stored on this device.
    /// </summary>
    const string gameVersionID = "gameVersion";
    #endregion

    #region Game Data
    /// <summary>
    /// InitializePlayerPrefs-independent loader that reads the bundles. It is set to null after a
    /// successful load, so a later LoadAllGameData call skips its whole body.
    /// </summary>
    [SerializeField]
    GameDataLoader dataLoader = new GameDataLoader();

    /// <summary>
    /// Every backend request in this class goes through this manager. Its GameObject is activated
    /// only after the data reaches Ready.
    /// </summary>
    [SerializeField]
    private BackendManager onlineServices;

    public List<unitData> units = new List<unitData>();//This is all the units in the game
    /// <summary>
    /// Rebuilt from units by LoadAllGameData. Keys compare case-insensitively, and a repeated
    /// uniqueID keeps the first entry and logs an error.
    /// </summary>
    public Dictionary<string, unitData> unitsDictionary = new Dictionary<string, unitData>();

    public List<CommanderData> commanderData = new List<CommanderData>();
    public Dictionary<string, CommanderData> commanderDataDictionary = new Dictionary<string, CommanderData>();

    public List<StatModData> statMods = new List<StatModData>();//This is used to lydl data about stat mods that are used by units
    public Dictionary<string, StatModData> statModsDictionary = new Dictionary<string, StatModData>();

    public List<attackData> weapons = new List<attackData>();//This is all the weapons in the game
    public Dictionary<string, attackData> weaponsDictionary = new Dictionary<string, attackData>();

    public List<damageData> attacks = new List<damageData>();//This is used to load all the attack weapons
    public Dictionary<string, damageData> attacksDictionary = new Dictionary<string, damageData>();

    public List<healData> heals = new List<healData>();//This is used to load all the healing weapons
    public Dictionary<string, healData> healsDictionary = new Dictionary<string, healData>();

    /// <summary>
    /// Merges attacksDictionary and healsDictionary so effects can be found by ID in one lookup.
    /// Unlike its sources, it uses the default case-sensitive comparer, and a damage entry and a
    /// heal entry sharing an ID make Add throw while loading.
    /// </summary>
    public Dictionary<string, weaponEffectData> weaponEffectsDictionary = new Dictionary<string, weaponEffectData>();
                                                                               //combined into one dic for faster look up time when loading card data

    public List<cardUpgradeMatrix> cardUpgradeMatrices = new List<cardUpgradeMatrix>();

    /// <summary>
    /// XP bands read by GetPlayerLevelInfo, GetLevelForXP and GetXPForLevel.
    /// </summary>
    public List<playerLevelConfig> playerLevelConfigs = new List<playerLevelConfig>();

    /// <summary>
    /// List order matters: updateArenaLevel moves to the next or previous entry by index when the
    /// player promotes or demotes.
    /// </summary>
    public List<arenaData> arenaDataList = new List<arenaData>();
    /// <summary>
    /// Keyed by each entry's Arena number, so two entries with the same number make loading throw.
    /// </summary>
    public Dictionary<int, arenaData> arenaDataDictionary = new Dictionary<int, arenaData>();

    public List<multiplayerBotData> multiplayerBotData = new List<multiplayerBotData>();//this is used to load the different AI decks and Generals
    public Dictionary<string, multiplayerBotData> multiplayerBotDataDictionary = new Dictionary<string, multiplayerBotData>();

    public List<missionData> missionData = new List<missionData>();
    public Dictionary<string, missionData> missionDataDictionary = new Dictionary<string, missionData>();    

    /// <summary>
    /// Holds bot entries first, then mission entries cast with as to multiplayerBotData. A mission
    /// ID equal to a bot ID makes Add throw during loading.
    /// </summary>
    public Dictionary<string, multiplayerBotData> allBotDataDictionary = new Dictionary<string, multiplayerBotData>();// this is used for playback.........  combined dictoinary for faster retrieval 

    public List<cardStore> cardStoreData = new List<cardStore>();//This data controls what cards are on offer in the card store
    public List<boxStore> boxStoreData = new List<boxStore>();
    public List<ClanStore> clanStoreData = new List<ClanStore>();
    public List<storeScheduleConfig> storeScheduleConfigData = new List<storeScheduleConfig>();

    public List<currencyBundleData> currencyBundles = new List<currencyBundleData>();
    public List<softCurrencyBundleData> softCurrencyBundles = new List<softCurrencyBundleData>();

    public List<GlobalVariables> globalVariables = new List<GlobalVariables>();
    /// <summary>
    /// Its inner dictionary field is replaced during loading with a case-insensitive map built from
    /// globalVariables.
    /// </summary>
    public GlobalVariableDictionary globalVariableDictionary = new GlobalVariableDictionary();

    public List<globalNews> globalNewsList = new List<globalNews>();

    public List<StringTable> stringTable = new List<StringTable>();
    /// <summary>
    /// Looks up strings by uniqueID without regard to case. Loading replaces it with a new
    /// dictionary that also ignores case.
    /// </summary>
    public Dictionary<string, StringTable> stringDictionary = new Dictionary<string, StringTable>(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// Keyed by the pair (uniqueID, category) and filled by GenerateStringDB. Tuple equality
    /// compares both strings case-sensitively.
    /// </summary>
    public Dictionary<Tuple<string, string>, StringTable> stringDB = new Dictionary<Tuple<string, string>, StringTable>();

    public List<luckyBoxData> luckyBoxes = new List<luckyBoxData>();
    public Dictionary<string, luckyBoxData> luckyBoxDictionary = new Dictionary<string, luckyBoxData>();

    public List<boxTypeData> boxTypes = new List<boxTypeData>();

    public List<SeasonConfig> seasonConfig = new List<SeasonConfig>();

    public List<rewardData> rewardDataList = new List<rewardData>();
    public Dictionary<string, rewardData> rewardDictionary = new Dictionary<string, rewardData>();

    public List<achievementData> achievementDataList = new List<achievementData>();
    public Dictionary<string, achievementData> achievementDictionary = new Dictionary<string, achievementData>();

    public List<MatchType> DEBUG_ListMatchReward = new List<MatchType>();

    public List<versionConfig> versionConfig = new List<versionConfig>();

    public List<ChallengeEventData> challengeEventList = new List<ChallengeEventData>();
    public Dictionary<string, ChallengeEventData> challengeEventDataDictionary = new Dictionary<string, ChallengeEventData> ();

    /// <summary>
    /// Built from a list that is local to LoadAllGameData, so this dictionary is the only place the
    /// special rules are kept.
    /// </summary>
    public Dictionary<string, SpecialRuleData> specialMatchRuleDatas = new Dictionary<string, SpecialRuleData>();

    public List<specialOfferData> specialOfferList = new List<specialOfferData>();
    public Dictionary<string, specialOfferData> specialOfferDataDictionary = new Dictionary<string, specialOfferData>();

    public List<ConditionalTutorialData> conditionTutorialData = new List<ConditionalTutorialData>();
    public Dictionary<string, ConditionalTutorialData> conditionTutorialDataDic = new Dictionary<string, ConditionalTutorialData>();

    public List<clanDonationData> clanDonationData = new List<clanDonationData>();
    public Dictionary<string, clanDonationData> clanDonationDataDictionary = new Dictionary<string, clanDonationData>();

    public List<clanLevelConfig> clanLevelConfigData = new List<clanLevelConfig>();

    public List<clanFarmDataMatrix> clanFarmDataList = new List<clanFarmDataMatrix>();

    public List<clanRoles> clanRolesList = new List<clanRoles>();

    public List<clanWarsRequestData> clanWarsRequestDataList = new List<clanWarsRequestData>();

    public List<clanWarsUpgradeData> clanWarsUpgradeDataList = new List<clanWarsUpgradeData>();

    public List<loadingScreenHints> loadingScreenHintsList = new List<loadingScreenHints>();

    /// <summary>
    /// Assigned in the inspector. ClanBadges returns this list itself rather than a copy, so
    /// changes made by callers show up here.
    /// </summary>
    [SerializeField]
    private List<Sprite> clanBadges = new List<Sprite>();

    /// <summary>
    /// Assigned in the inspector and exposed directly through PremiumClanBadges.
    /// </summary>
    [SerializeField]
    private List<Sprite> premiumClanBadges = new List<Sprite>();

    #endregion   
    #region ServerData

    /// <summary>
    /// Stays null until something assigns it. Most methods below read it without a null check, and
    /// MyProfile goes through it.
    /// </summary>
    public ProfileData playerProfile { get; set; }

    /// <summary>
    /// Static shortcut to the singleton's profile. It returns null when no instance exists.
    /// </summary>
    public static ProfileData MyProfile
    {
        get
        {
            if (instance != null)
            {
                return instance.playerProfile;
            }
            return null;
        }
    }

    /// <summary>
    /// Index into playerProfile.hands. It is loaded from PlayerPrefs in Awake and changed through
    /// ChangeHandIndex.
    /// </summary>
    public int activeDeckIndex { get; private set; }
    /// <summary>
    /// Four entries indexed by card rarity: 0 common, 1 rare, 2 epic, 3 the special columns.
    /// PrepareUpgradeMatrix builds it.
    /// </summary>
    public UpgradeData[] upgrades { get; private set; }
    const string activeDeckIndexID = "activeDeckIndex";

    /// <summary>
    /// RequestLuckyBoxStatusData replaces it only when the backend returns a non-null status.
    /// </summary>
    public LuckyBox.LuckyBoxStatus luckyBoxStatus;//this is used to determin if the player can open a lucky box

    /// <summary>
    /// Holds a single callback. A second SaveProfileToServer call made before the first one answers
    /// overwrites it, and both responses then call the newer callback.
    /// </summary>
    System.Action<bool> saveProfileCallback;

    public InboxStatus inboxStatus = new InboxStatus();
    #endregion
    #region Clan Data
    public bool bClanStatusChanged = false;

    #endregion
    #region Time Vars
    /// <summary>
    /// Seconds added to DateTime.Now by GetServerTime. It is measured against the local clock read
    /// as if it were UTC, so it also absorbs the device's time zone offset.
    /// </summary>
    int ServerTimeDifference = 0;
    /// <summary>
    /// Seconds added to DateTime.Now by GetCorrectedLocalTime. It is measured against
    /// DateTime.UtcNow, so it holds only the device clock's drift from the server.
    /// </summary>
    int LocalTimeDifference = 0;
    /// <summary>
    /// DateTime.MinValue means no pause is being tracked, so the next resume runs no callback.
    /// </summary>
    DateTime lastPausedTime;
    #endregion
    /// <summary>
    /// Set to true on promotion in updateArenaLevel. This class never clears it.
    /// </summary>
    public bool arenaRankedUp = false;
    #region special offers
    public List<string> BoughtSpecialOffers = new List<string>();
    #endregion
    #region Tutorial Stuff
    /// <summary>
    /// Stores the different conditional steps of the tutorial have been completed
    /// </summary>
    public List<string> completedConditionalTutorialSteps = new List<string>();
    #endregion
    #region Replaykit Stuff
    /// <summary>
    /// Stores the time when replaykit started, so the replays only start after match loading is completer
    /// </summary>
    public DateTime ReplayKitRecordStartTime = new DateTime();
    #endregion

    /// <summary>
    /// When this is null, ShowPopup drops the popup without any message.
    /// </summary>
    public PopupManager popupManagerInstance = null;

    #region Localisation

    /// <summary>
    /// SetLocalisationIndex sets it during the singleton's Awake.
    /// </summary>
    public LanguageCode LocalisationID { get; set; }

    #endregion

    #region Clan
    public List<UnityEngine.Sprite> ClanBadges
    {
        get
        {
            return clanBadges;
        }
    }

    public List<UnityEngine.Sprite> PremiumClanBadges
    {
        get
        {
            return premiumClanBadges;
        }
    }

    #endregion

    #region Inbox
    public List<MailEntity> inboxMessages = new List<MailEntity>();
    #endregion

    #region Store
    public bool bScrollToCurrency { get; set; }
    #endregion

    public bool bOpenChallenges { get; set; }

    public bool clanLevelUp { get; set; }

    #region DownloadSprites

    public Dictionary<string, Sprite> downloadedSprites = new Dictionary<string, Sprite>();

    #endregion

    public BackendManager GetBackendManager()
    {
        return onlineServices;
    }

    /// <summary>
    /// Runs InitializePlayerPrefs before the singleton check, so a duplicate object still writes
    /// the version and deck preferences before it is destroyed.
    /// </summary>
    void Awake()
    {
        InitializePlayerPrefs();

        // Singleton check
        if (instance == null)
        {
            instance = this;
            // Keeps the singleton alive across scene loads so the loaded tables and profile
            // survive.
            DontDestroyOnLoad(gameObject);

            SetLocalisationIndex();
        }
        else if (instance != this)
        {
            // A later duplicate destroys itself and returns before subscribing, so listeners are
            // registered once, by the singleton.
            Destroy(gameObject);
            return;
        }

        // Subscriptions run only on the singleton instance.
        OnNewArena += GlobalAnalyticsManager.OnNewArena;

        // Clan news arrives in OnClanMessage. It is removed again in OnDestroy only by the
        // singleton.
        GetBackendManager().RegisterClanNewsListener(OnClanMessage);

        GetBackendManager().RegisterGeneralScriptMessageListener(OnScriptMessage);

        GameSparksAPI.RegisterErrorMessageListener(HandleGamesparksErrorMessage);
    }


    /// <summary>
    /// Removes the analytics and error subscriptions. The backend listeners and instance are
    /// released only when this object is the singleton.
    /// </summary>
    void OnDestroy()
    {
        OnNewArena -= GlobalAnalyticsManager.OnNewArena;

        GameSparksAPI.UnRegisterErrorMessageListener(HandleGamesparksErrorMessage);

        // Clears instance and the backend listeners only when the singleton itself is destroyed.
        if (instance == this)
        {
            GetBackendManager().UnRegisterClanNewsListener(OnClanMessage);
            GetBackendManager().UnRegisterGeneralScriptMessageListener(OnScriptMessage);
            instance = null;
        }
    }
    /// <summary>
    /// Only the exact string "timeout" raises the restart popup; every other error message is
    /// ignored here.
    /// </summary>
    void HandleGamesparksErrorMessage(string errorMessage)
    {
        if (errorMessage == "timeout")
            ShowTimeOutError();
    }
    /// <summary>
    /// Applies a clan update to ClanData.Current. News that is not a ClanNewsGeneralClanUpdate
    /// fails the as cast and is ignored completely.
    /// </summary>
    void NotifyClanUpdate(NewsItem news)
    {
        ClanNewsGeneralClanUpdate clanUpdateNews = news as ClanNewsGeneralClanUpdate;
        if (clanUpdateNews != null)
        {
            if (clanUpdateNews.jsClanData != null)
            {
                // Writes the pushed key/value pairs onto the current clan object before the
                // subtype-specific handling below.
                GameDataLoader.CopyDictionaryToObject<ClanData>(ClanData.Current, clanUpdateNews.jsClanData);
            }

            // farm upgraded, update this client local harvest time
            if (news is ClanNewsFarmUpgraded)
            {
                // The harvest timer is copied only when it is non-empty and the farm ID matches a
                // farm of the current clan.
                ClanNewsFarmUpgraded cnItem = news as ClanNewsFarmUpgraded;
                if (cnItem != null)
                {
                    if (!string.IsNullOrEmpty(cnItem.harvestTimer))
                    {
                        ClanFarmData clFarmData = ClanData.Current.GetFarmDataByFarmID(cnItem.farmID);
                        if (clFarmData != null)
                        {
                            clFarmData.myHarvestTimer = cnItem.harvestTimer;
                        }
                    }
                }
            }
            else if (news is ClanNewsRoleUpdated)
            {
                ClanNewsRoleUpdated rItem = news as ClanNewsRoleUpdated;
                if (rItem != null)
                {
                    object roleObj = DictionaryExtensions.GetValueOrNull(rItem.jsClanData, "clanRoles") as object;
                    // Reads the "clanRoles" entry as a dictionary. If it is missing or not a
                    // dictionary, the roles stay unchanged.
                    IDictionary<string, object> roleDic = DictionaryExtensions.GetValueOrNull(rItem.jsClanData, "clanRoles") as IDictionary<string, object>;

                    if (roleDic != null)
                    {
                        ClanData.ClanRole rs = GameDataLoader.DictionaryToObject<ClanData.ClanRole>(roleDic);
                        if (rs != null)
                        {
                            ClanData currentClan = ClanData.Current;
                            if (currentClan != null)
                            {
                                currentClan.clanRoles = rs;
                            }
                        }
                    }
                }
            }

            // Handlers receive the news after every change above has been applied.
            if (OnClanChanges != null)
            {
                OnClanChanges(clanUpdateNews);
            }
        }
    }

    /// <summary>
    /// Handles kicks explicitly, then sends every general clan update through NotifyClanUpdate.
    /// </summary>
    void OnClanMessage(NewsItem news)
    {
        NewsItemType type = news.newsType;
        switch (type)
        {
            case NewsItemType.KickClanMember:
                {
                    ClanNewsKick msg = news as ClanNewsKick;
                    if (msg != null)
                    {
                        // Reacts only when the kicked owner ID equals this player's userID; kicks
                        // of other members pass through unchanged.
                        if (msg.ownerID == MyProfile.userID)
                        {
                            // Clears the clan ID first, so the reload that follows sees the player
                            // as clanless.
                            MyProfile.clanID = null;
                            if (UIManager.instance != null)
                            {
                                // On the clan screen the whole scene is reloaded. On any other
                                // screen the profile is reloaded and OnKickedOutOfClan fires. With
                                // no UIManager, only the clan ID is cleared.
                                if (UIManager.instance.currentActiveScreen == (int)ScreenType.ClanScreen)
                                {
                                    // current in clan city, just reload the clan city
                                    AlmeliaUtility.ReloadCurrentScene();
                                }
                                else
                                {
                                    AlmeliaUtility.ReloadProfile(() =>
                                    {
                                        // Clan data in profile will be reset to null and the screen will be go to mainwindow
                                    });

                                    if (OnKickedOutOfClan != null)
                                    {
                                        OnKickedOutOfClan();
                                    }
                                }
                            }
                        }
                    }
                    break;
                }
        }

        // Runs after the switch, so a kick message that is also a general clan update is applied
        // as one too.
        if (news is ClanNewsGeneralClanUpdate)
        {
            NotifyClanUpdate(news);
        }
    }

    /// <summary>
    /// Only ProfileUpdatedMessage is handled; every other script message is ignored.
    /// </summary>
    void OnScriptMessage(GeneralScriptMessage msg)
    {
        if (msg is ProfileUpdatedMessage)
        {
            ProfileUpdatedMessage upMsg = msg as ProfileUpdatedMessage;
            UIManager ui = UIManager.instance;

            if (upMsg.jsProfileData != null)
            {
                // Holds differences, not old values. For example, if the server sends softCurrency
                // 1500 while the profile holds 1200, sc becomes 300 and the header animates +300.
                CurrencyData oldData = new CurrencyData();

                // The differences must be taken before the copy below, because after it the
                // profile already holds the new amounts and every difference would be zero. They
                // are computed only when a UIManager exists.
                if (ui)
                {
                    if (upMsg.jsProfileData.ContainsKey("softCurrency"))
                    {
                        int amount = Convert.ToInt32(upMsg.jsProfileData["softCurrency"]);
                        oldData.sc = amount - playerProfile.softCurrency;
                    }

                    if (upMsg.jsProfileData.ContainsKey("hardCurrency"))
                    {
                        int amount = Convert.ToInt32(upMsg.jsProfileData["hardCurrency"]);
                        oldData.hc = amount - playerProfile.hardCurrency;
                    }

                    if (upMsg.jsProfileData.ContainsKey("xp"))
                    {
                        int amount = Convert.ToInt32(upMsg.jsProfileData["xp"]);
                        oldData.xp = amount - playerProfile.xp;
                    }
                }

                // Overwrites only the profile fields named in the pushed dictionary.
                GameDataLoader.CopyDictionaryToObject<ProfileData>(playerProfile, upMsg.jsProfileData);

                // The deck screen is rebuilt only when the card collection was part of the update.
                if (ui && upMsg.jsProfileData.ContainsKey("cardCollection"))
                {
                    ui.ReInitialiseDeckScreen(true);
                }

                if (ui)
                {
                    // Each header counter is touched only when its value actually changed.
                    if (oldData.sc != 0)
                        ui.UpdateHeaderSC(oldData.sc);

                    if (oldData.hc != 0)
                        ui.UpdateHeaderHC(oldData.hc);

                    if (oldData.xp != 0)
                        ui.UpdateHeaderXP(oldData.xp);

                    if (ClanCityUIHandler.instance)
                    {
                        ClanCityUIHandler.instance.UpdateHeader();
                    }
                }
            }
        }
    }

    /// <summary>
    /// A saved LocalisationID preference always wins. Otherwise the system language is mapped to
    /// one of six codes, and any other language falls back to EN.
    /// </summary>
    void SetLocalisationIndex()
    {
        string prefID = "LocalisationID";

        if (PlayerPrefs.HasKey(prefID))
        {
            // The stored integer is cast straight to LanguageCode.
            LocalisationID = (LanguageCode)PlayerPrefs.GetInt(prefID);
        }
        else
        {
            switch (Application.systemLanguage)
            {
                case SystemLanguage.English:
                    LocalisationID = LanguageCode.EN;
                    break;
                case SystemLanguage.French:
                    LocalisationID = LanguageCode.FR;
                    break;
                case SystemLanguage.Italian:
                    LocalisationID = LanguageCode.IT;
                    break;
                case SystemLanguage.German:
                    LocalisationID = LanguageCode.DE;
                    break;
                case SystemLanguage.Spanish:
                    LocalisationID = LanguageCode.ES;
                    break;
                case SystemLanguage.Russian:
                    LocalisationID = LanguageCode.RU;
                    break;
                default:
                    LocalisationID = LanguageCode.EN;
                    break;
            }
        }
    }

    void Update()
    {
        GetServerTime();
    }

    /// <summary>
    /// Unity calls this with true on pause and false on resume, and both are passed on to
    /// HandleRestartApp.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        HandleRestartApp(pause);
    }

    /// <summary>
    /// A waitTime of -1 means the 60 second default. For example, passing 30 runs the callback on
    /// resume after a pause longer than 30 seconds. Passing a null action turns pause handling off.
    /// </summary>
    public void SetAppReturnFromPauseAction(Action returnFromPauseCallback, float waitTime = -1)
    {
        float timer = waitTime;
        if(waitTime == -1)
        {
            timer = RESTART_APP_TIMER;
        }

        ReturnFromAppPauseCallback = returnFromPauseCallback;
        MinimumPauseTimeBeforeCallingAction = timer;

    }

    /// <summary>
    /// True while a return-from-pause callback is registered.
    /// </summary>
    public bool HandleAppReturnFromPause
    {
        get
        {
            return ReturnFromAppPauseCallback != null;
        }
    }

    /// <summary>
    /// On pause it decides whether to start timing; on resume it runs the callback if the pause
    /// lasted longer than the minimum. Timing is cancelled when there is no named profile, during a
    /// multiplayer or clan wars match, while an in-app purchase runs, or while an input field has
    /// focus.
    /// </summary>
    void HandleRestartApp(bool pauseStatus)
    {
        if (!HandleAppReturnFromPause)
            return;//we i dont need to wait

        if(pauseStatus)
        {
            GlobalAppData globalAppData = GlobalAppData.instance;

            if (globalAppData == null || globalAppData.playerProfile == null || string.IsNullOrEmpty(globalAppData.playerProfile.username))
            {
                pauseStatus = false;
            }
            else if (GameManager.Instance.InMatch)
            {
                if (GameManager.Instance.CurrentMatchConfig.MatchType == MatchType.MultiPlayer ||
                    GameManager.Instance.CurrentMatchConfig.MatchType == MatchType.ClanWars)
                {
                    pauseStatus = false;
                }
            }
            else if (StoreScreenHandler.IsRunningIAP)
            {
                 pauseStatus = false;
            }
            else
            {
                // Scans the loaded input fields only on pause, and stops at the first one that has
                // focus.
                InputField[] inputFields = FindObjectsOfType<InputField>();
                for (int i = 0; i < inputFields.Length; i ++)
                {
                    InputField inputField = inputFields[i];

                    if (inputField.isFocused)
                    {
                        Debug.LogFormat("[SSLog] Prevents pause. Inputfield has focus.");
                        pauseStatus = false;
                        break;
                    }
                }
            }

            // A cancelled pause clears the timestamp, so the matching resume does nothing.
            if(!pauseStatus)
            {
                lastPausedTime = DateTime.MinValue;
                return;
            }
        }
        if(pauseStatus)
        {
            // Uses the same corrected clock that the resume check uses, so the server offset
            // cancels out of the difference.
            lastPausedTime = GetCorrectedLocalTime();
            Debug.LogFormat("[SSLog] paused at {0} sec", lastPausedTime);
        }
        else //is unpaused
        {
            // Example: paused at 10:00:00 and resumed at 10:01:05 gives 65 seconds, which is more
            // than the 60 second default, so the callback runs.
            if(lastPausedTime != DateTime.MinValue)
            {
                DateTime timeSinceReturn = GetCorrectedLocalTime();
                TimeSpan timeSinceReturnDifference = timeSinceReturn - lastPausedTime;
                float timeSinceReturnTime = (float)timeSinceReturnDifference.TotalSeconds;

                Debug.LogFormat("[SSLog] back from pause : {0} sec elapsed", timeSinceReturnTime);

                // The comparison is strict, so a pause of exactly the minimum time does not
                // trigger the callback.
                if (timeSinceReturnTime > MinimumPauseTimeBeforeCallingAction)
                {
                    Debug.LogFormat("[SSLog] Restart the app. Paused for {0} sec", timeSinceReturnTime);
                    ReturnFromAppPauseCallback();
                }

                // Cleared after every tracked resume, so a repeated resume event cannot fire the
                // callback twice.
                lastPausedTime = DateTime.MinValue;
            }
        }
    }

    /// <summary>
    /// Stores the client version only when none is saved or the saved one is older, so a newer
    /// saved version is left as it is. It also makes sure the active deck index key exists.
    /// </summary>
    void InitializePlayerPrefs()
    {
        bool bSaveGameVersion = false;
        Version newVersion = GameVersion.ClientGameVersion;

        if(PlayerPrefs.HasKey(gameVersionID))
        {
            string savedGameVersion = PlayerPrefs.GetString(gameVersionID);
            Version saveVersion = new Version(savedGameVersion);
            // Example: saved 1.2.0 and client 1.3.0 give a negative CompareTo result, so 1.3.0 is
            // written.
            if(saveVersion.CompareTo(newVersion) < 0)
            {
                bSaveGameVersion = true;
            }
        }
        else
        {
            bSaveGameVersion = true;
        }

        if(bSaveGameVersion)
        {
            PlayerPrefs.SetString(gameVersionID, newVersion.ToString());
        }

        if (PlayerPrefs.HasKey(activeDeckIndexID))
        {
            activeDeckIndex = PlayerPrefs.GetInt(activeDeckIndexID);
        }
        else
        {
            // With no saved index the first deck is used, and the key is written back so later
            // launches read it.
            activeDeckIndex = 0;
            PlayerPrefs.SetInt(activeDeckIndexID, activeDeckIndex);
        }
    }

    /// <summary>
    /// Updates both the saved preference and the profile's currentHand. It does not send the
    /// profile to the server, and playerProfile must already exist.
    /// </summary>
    public void ChangeHandIndex(int newIndex)
    {
        activeDeckIndex = newIndex;
        PlayerPrefs.SetInt(activeDeckIndexID, activeDeckIndex);

        playerProfile.currentHand = activeDeckIndex;
    }

    /// <summary>
    /// Loads the game data unless status is already Ready, then calls the callback with true only
    /// if status ended as Ready. A failed bundle download leaves status NotReady, so the callback
    /// receives false.
    /// </summary>
    public IEnumerator PrepareGameData(System.Action<bool> callback)
    {
        var context = new GameDataLoader.DownloadContext();

        if (status != DataStatus.Ready)
        {

            IEnumerator download = null;

            // The try covers creating the iterator. Because LoadAllGameData is an iterator method,
            // its body only starts running at the yield below.
            try
            {
                download = LoadAllGameData(context);
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
                status = DataStatus.NotReady;
            }

            // Unity runs a yielded IEnumerator as a nested coroutine and waits for it to finish. A
            // null value waits one frame instead.
            yield return download;
        }

        if(callback != null)
        {
            var success = status == DataStatus.Ready;
            callback(success);
        }

        yield return null;
    }

    public void ChangeSelectedSpecialUnit(string unitID)
    {
        // Edits the hand at activeDeckIndex, which must be a valid index into hands, and then
        // saves the whole profile.
        playerProfile.hands[activeDeckIndex].specialUnitID = unitID;
        SaveProfileToServer();
    }

    public void ChangePlayerGeneral(string newGeneralID)
    {
        playerProfile.hands[activeDeckIndex].generalID = newGeneralID;
        SaveProfileToServer();
    }

    public void SavePlayerHand()
    {
        SaveProfileToServer();        
    }

    /// <summary>
    /// Shows the screen overlay until SaveProfileCallback hides it, and sends the whole
    /// playerProfile to the backend.
    /// </summary>
    public void SaveProfileToServer(Action<bool> callback = null)
    {
        saveProfileCallback = callback;

        // prevent player from using his game 
        if (UIManager.instance != null)
        {
            UIManager.instance.ToggleScreenOverlay();
        }

        this.GetBackendManager().UpdateUserData(playerProfile, SaveProfileCallback);

    }

    /// <summary>
    /// Hides the overlay on both success and failure before passing the result to the stored caller
    /// callback.
    /// </summary>
    void SaveProfileCallback(bool bSuccess)
    {
        if(bSuccess)
        {
            Debug.Log("SAVE SUCCESS");
        }
        else
        {
            Debug.LogWarning("FAILED TO UPDATE PROFILE");
        }

        if (UIManager.instance != null)
        {
            UIManager.instance.ToggleScreenOverlay(false);
        }

        if (saveProfileCallback != null)
        {
            saveProfileCallback(bSuccess);
        }
    }

    public void DownloadServerTime()
    {
        this.GetBackendManager().CallCloudCode("CC_GetServerTime", null, GetServerTimeCallback, null);
    }

    /// <summary>
    /// The server returns timeStamp in milliseconds since the Unix epoch. Example: on a device at
    /// UTC+2 whose clock is correct, LocalTimeDifference is about 0, and ServerTimeDifference is
    /// about -7200 because DateTime.Now measured from the epoch runs two hours ahead.
    /// </summary>
    void GetServerTimeCallback(CloudCodeResult result)
    {
        //This gets the difference between returned server time and the local time on the phone so after resuming the app a correct server time can be predicted easily and accurately
        //grab that number from the cloud code

        double ST = (double)(result.response["timeStamp"]);
        // Casting to long before dividing by 1000 drops the milliseconds.
        long seconds = (long)ST / 1000;
        System.DateTime dtServerStart = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        long LocalSeconds = (int)(DateTime.Now - dtServerStart).TotalSeconds;

        ServerTimeDifference = (int)(seconds - LocalSeconds);

        long UtcLocalSeconds = (int)(DateTime.UtcNow - dtServerStart).TotalSeconds;

        LocalTimeDifference = (int)(seconds - UtcLocalSeconds);
    }

    /// <summary>
    /// The cost is sent as a string, and the hard-currency transaction is recorded right away,
    /// before the backend answers.
    /// </summary>
    public void ResetLootTimer(int cost, Action<CloudCodeResult> callback)
    {
        Dictionary<string, string> data = new Dictionary<string, string>();
        data.Add("costHC", cost.ToString());

        this.GetBackendManager().CallCloudCode("CC_ResetLootTimer", data, callback, null);
        GetBackendManager().SendTransactionData("hc", cost, "ResetLootBox", 0f);
    }

    public void PurchaseCurrencyBundlePack(string bundleID, Action<CloudCodeResult> callback)
    {
        Dictionary<string, string> data = new Dictionary<string, string>();
        data.Add("bundleID", bundleID);

        this.GetBackendManager().CallCloudCode("CC_PurchaseSCBundle", data, callback, null);
    }

    /// <summary>
    /// Device local time shifted by the clock drift from the server, so a device clock set ahead or
    /// behind does not change results.
    /// </summary>
    public DateTime GetCorrectedLocalTime()
    {
        DateTime time = DateTime.Now;

        time = time.AddSeconds(LocalTimeDifference);

        return time;
    }

    /// <summary>
    /// DateTime.Now shifted by ServerTimeDifference, which also removes the time zone offset.
    /// </summary>
    public DateTime GetServerTime()
    {
        DateTime time = DateTime.Now;

        time = time.AddSeconds(ServerTimeDifference);

        return time;
    }

    /// <summary>
    /// Builds the time left until local midnight as a DateTime counted from DateTime.MinValue.
    /// Example: at 22:30:15 it adds 1 h, 29 m and 45 s, giving 01:29:45. At 22:30:00 it gives 1 h,
    /// 29 m and 60 s, which rolls over to 01:30:00.
    /// </summary>
    public DateTime GetRemainingDayTime()
    {
        DateTime time = GetCorrectedLocalTime();

        DateTime dtRemainingDayTime = new DateTime();
        dtRemainingDayTime = dtRemainingDayTime.AddHours(23 - time.Hour);
        dtRemainingDayTime = dtRemainingDayTime.AddMinutes(59 - time.Minute);
        dtRemainingDayTime = dtRemainingDayTime.AddSeconds(60 - time.Second);

        return dtRemainingDayTime;

    }

    /// <summary>
    /// Formats with two-digit parts, for example "01H 29M 45S".
    /// </summary>
    public string GetRemainingDayTimeString()
    {
        DateTime time = GetRemainingDayTime();

        string h = time.Hour.ToString("00");
        string m = time.Minute.ToString("00");
        string s = time.Second.ToString("00");

        return (h + "H " + m + "M " + s + "S");

    }

    /// <summary>
    /// Returns the hour part only, so it is 0 during the last hour of the day.
    /// </summary>
    public int GetRemainingDayTimeHour()
    {
        DateTime time = GetRemainingDayTime();

        int h = time.Hour;

        return h;
    }

    /// <summary>
    /// Loads from Resources/UnitIcons. The free-image variant uses the ID with "_item" added to the
    /// end.
    /// </summary>
    public Sprite GetUnitIcon(string id, bool freeImage = false)
    {
        if (freeImage)
        {
            return GetIconAtFolder("UnitIcons", id + "_item");
        }

        return GetIconAtFolder("UnitIcons", id);
    }

    /// <summary>
    /// Returns null and logs an error when no sprite exists at the Resources path folder/id.
    /// </summary>
    public Sprite GetIconAtFolder(string folder, string id)
    {
        string path = folder + "/" + id;

        Sprite sprite = Resources.Load<Sprite>(path);
        if (sprite == null)
        {
            Debug.LogError("[SSLog] can not find icon: " + path);
        }
        return sprite;
    }

    #region Requests

    /// <summary>
    /// Requires UIManager.instance. The overlay is switched off on both outcomes, and a null ladder
    /// counts as failure.
    /// </summary>
    public void RequestLadderData(SeasonType sType, Action<bool, LadderInfo> callback)
    {
        UIManager.instance.ToggleScreenOverlay();

        onlineServices.GetLeaderboard(sType.ToString(), false, (LadderInfo ladderInfo) =>
        {
            if (ladderInfo != null)
            {
                UIManager.instance.ToggleScreenOverlay(false);

                if (callback != null) callback(true, ladderInfo);
            }
            else
            {
                UIManager.instance.ToggleScreenOverlay(false);

                if (callback != null) callback(false, null);
            }
        });
    }

    /// <summary>
    /// Same flow as RequestLadderData, with the social flag passed to the leaderboard request.
    /// </summary>
    public void RequestSocialLadderData(SeasonType sType, Action<bool, LadderInfo> callback)
    {
        UIManager.instance.ToggleScreenOverlay();

        onlineServices.GetLeaderboard(sType.ToString(), true, (LadderInfo ladderInfo) =>
        {
            if (ladderInfo != null)
            {
                UIManager.instance.ToggleScreenOverlay(false);

                if (callback != null) callback(true, ladderInfo);
            }
            else
            {
                UIManager.instance.ToggleScreenOverlay(false);

                if (callback != null) callback(false, null);
            }
        });
    }

    /// <summary>
    /// The backend call here is synchronous, so the overlay is shown and hidden and the callback
    /// runs before this method returns.
    /// </summary>
    public void RequestNewsData(System.Action<bool, List<NewsItem>> callback)
    {
        UIManager.instance.ToggleScreenOverlay();
        List<NewsItem> news = new List<NewsItem>();

        if (onlineServices.RequestNews(out news))
        {
            UIManager.instance.ToggleScreenOverlay(false);
            if (callback != null) callback(true, news);
        }
        else
        {
            UIManager.instance.ToggleScreenOverlay(false);
            if (callback != null) callback(false, news);
        }
    }

    /// <summary>
    /// On failure the callback receives false together with the last cached status. The callback
    /// must not be null.
    /// </summary>
    public void RequestLuckyBoxStatusData(Action<bool, LuckyBoxStatus> callback)
    {
        this.GetBackendManager().GetLuckyBoxStatus((LuckyBoxStatus result)=>
        {
            if(result!=null)
            {
                luckyBoxStatus = result;
            }
 
            callback(result!=null, luckyBoxStatus);
        });
    }

    /// <summary>
    /// Caches whatever comes back, including null, before passing it on.
    /// </summary>
    public void RequestInboxStatus(Action<InboxStatus> callback)
    {
        this.GetBackendManager().GetInboxStatus((InboxStatus result) =>
        {
            inboxStatus = result;

            callback(result);
        });
    }

    public void RequestStoreData(Action<bool, StoreData> callback)
    {
        onlineServices.RequestStoreData(callback);
    }

    public void RequestClanStoreData(Action<bool, ClanStoreData> callback)
    {
        onlineServices.RequestClanStoreData(callback);
    }

    /// <summary>
    /// Replaces the cached inbox only on success. The callback always receives the backend's list.
    /// </summary>
    public void RequestInboxMessages(Action<bool, List<MailEntity>> callback)
    {
        onlineServices.GetInbox((bool bSuccess, List<MailEntity> mailEntitites) => 
        {
            if(bSuccess)
            {
                inboxMessages = mailEntitites;
            }

            callback(bSuccess, mailEntitites);
        });
    }

    // amount, the number of card requested to purchase, if more than 1, will refill the cards store
    // Callback will returned if the card is available for purchase
    public void PurchaseStoreCards(StoreCardData card, Action<bool, StoreData> callback, int amount)
    {
        // A purchase already in progress makes this return at once, without calling the callback.
        if (CurrentlyPurchasingCard)
            return;

        // amount greater than 1 switches the backend into store-refill mode. After a successful
        // purchase, the store status is refreshed before the caller hears back.
        CurrentlyPurchasingCard = true;

        // Checks if it's the call to just replenish the store, some internal value needs a bit of adjustment to handle this response in script hook
        bool purchaseModeCard = amount > 1;

        // amount always set as 1, to handle repetitive request to buy certain amount of cards. Script hook adds the cards by that amount
        onlineServices.PurchaseStoreCard(card, purchaseModeCard, (bool success, StoreData storeData) =>
        {
            // A failed purchase bought nothing, so the store status is not updated.
            if (!success)
            {
                // On failure the store status is not refreshed. The guard is cleared before the
                // callback so the player can try again.
                CurrentlyPurchasingCard = false;
                callback(false, storeData);
                return;
            }
            // update the store status on the client
            onlineServices.UpdateStoreStatus(card.id, amount, (bool storeUpdated, StoreStatus storeStatus) =>
            {
                // replace store status values on the client
                if (storeUpdated && storeStatus != null)
                    StoreStatus.Current = storeStatus;

                // Cleared before the callback, so the callback itself may start another purchase.
                CurrentlyPurchasingCard = false;

                // Reports the purchase result even when the status refresh failed; in that case
                // StoreStatus.Current keeps its old value.
                callback(success, storeData);
            });
        });
    }

    /// <summary>
    /// Opens a lucky box in the store slot for the crate's ID and cost. A non-null result is tagged
    /// as coming from the store and recorded as a hard-currency transaction. The callback receives
    /// the result even when it is null.
    /// </summary>
    public void PurchaseStoreCrate(StoreCrateData crate, Action<luckyBoxInfo> callback)
    {
        LuckyBoxProvider.Instance.OpenLuckyBox(onlineServices, LuckyBox.SlotType.Store, crate.id, 0, crate.cost, 
            
            (luckyBoxInfo lbData) => 
            {
                // tag this info that it comes from the store button
                if (lbData != null)
                {
                    lbData.luckyBoxID = crate.id;
                    lbData.slotType = SlotType.Store;

                    // store transaction data
                    GetBackendManager().SendTransactionData("hc", crate.cost, crate.id, 0);
                }

                callback(lbData);
            },
            -1); 
    }

    public void CreateClan(ClanData data, Action<bool> callback)
    {
        onlineServices.CreateClan(data, callback);
    }

    public void RequestClansToJoin(Action<List<ClanData>> callback)
    {
        onlineServices.RequestClansToJoin(callback);
    }

    public void JoinClan(string clanID, Action<BackendErrorCode> callback)
    {
        onlineServices.JoinClan(clanID, callback);
    }

    /// <summary>
    /// An answer with an empty clanID means the player no longer has a clan, so the profile and the
    /// current clan are cleared. A null answer leaves them as they were. The callback and
    /// OnClanDataUpdated run in every case.
    /// </summary>
    public void RequestPlayerClanInfo(Action<ClanData> callback)
    {
        onlineServices.GetMyClanInfo((ClanData clanData) =>
        {
            if (clanData != null)
            {
                if(string.IsNullOrEmpty(clanData.clanID))
                {
                    // player no longer belongs to the clan. clan was disbanded
                    MyProfile.clanID = null;
                    ClanData.Current = null;
                }
                else
                {
                    ClanData.Current = clanData;
                }
            }
            callback(clanData);

            // Raised after the caller's callback, so the caller's own updates happen first.
            OnClanDataUpdated();
        });
    }

    /// <summary>
    /// Static, and starts with an empty handler, so raising it without subscribers never throws.
    /// </summary>
    public static event Action OnClanDataUpdated = () => { };

    public void LeaveClan(Action<bool> callback)
    {
        onlineServices.LeaveClan(callback);
    }

    public void RequestClanLeaderboard(string clanID, Action<List<LadderEntry>> callback)
    {
        onlineServices.RequestClanLeaderboard(clanID, callback);
    }

    public void RequestClanNewsItems(Action<List<NewsItem>> callback)
    {
        onlineServices.RequestClanNewsItems(callback);
    }

    public void PostMessageToclan(string message, Action<bool> callback)
    {
        onlineServices.PostMessageToClan(message, callback);
    }

    #endregion

    #region Global Assets

    /// <summary>
    /// Downloads and parses every table in the order listed, then builds the lookup dictionaries,
    /// merged tables and upgrade matrix. A failed bundle download stops it early with status still
    /// NotReady and OnDataReady not raised.
    /// </summary>
    IEnumerator LoadAllGameData(GameDataLoader.DownloadContext context)
    {
        if (dataLoader != null)
        {
            yield return dataLoader.InitializeAssetBundles(context);

            if(context.errorCode == BackendErrorCode.DownloadFailed)
            {
                yield break;
            }

            // Each AddTask call creates an iterator without running it. The foreach below runs
            // them one at a time in this order, not in parallel.
            var tasks = new List<System.Collections.IEnumerator>();
            // Special rules are parsed into this local list and kept only as the dictionary built
            // from it further down.
            var specialRulesList = new List<SpecialRuleData>();

            //This gives the name of the file in the asset bundle
            AddTask<versionConfig>(tasks, versionConfig);
            AddTask<unitData>(tasks, units);
            AddTask<attackData>(tasks, weapons);
            AddTask<damageData>(tasks, attacks);
            AddTask<healData>(tasks, heals);
            AddTask<StatModData>(tasks, statMods);
            AddTask<CommanderData>(tasks, commanderData);
            AddTask<cardUpgradeMatrix>(tasks, cardUpgradeMatrices);
            AddTask<playerLevelConfig>(tasks, playerLevelConfigs);
            AddTask<arenaData>(tasks, arenaDataList);
            AddTask<multiplayerBotData>(tasks, multiplayerBotData);
            AddTask<missionData>(tasks, missionData);
            AddTask<cardStore>(tasks, cardStoreData);
            AddTask<boxStore>(tasks, boxStoreData);
            AddTask<ClanStore>(tasks, clanStoreData);
            AddTask<storeScheduleConfig>(tasks, storeScheduleConfigData);
            AddTask<currencyBundleData>(tasks, currencyBundles);
            AddTask<softCurrencyBundleData>(tasks, softCurrencyBundles);
            AddTask<luckyBoxData>(tasks, luckyBoxes);
            AddTask<boxTypeData>(tasks, boxTypes);
            AddTask<GlobalVariables>(tasks, globalVariables);
            AddTask<globalNews>(tasks, globalNewsList);
            AddTask<StringTable>(tasks, stringTable);
            AddTask<SeasonConfig>(tasks, seasonConfig);
            AddTask<rewardData>(tasks, rewardDataList);
            AddTask<achievementData>(tasks, achievementDataList);
            AddTask<ChallengeEventData>(tasks, challengeEventList);
            AddTask<SpecialRuleData>(tasks, specialRulesList);
            AddTask<specialOfferData>(tasks, specialOfferList);
            AddTask<ConditionalTutorialData>(tasks, conditionTutorialData);
            AddTask<clanDonationData>(tasks, clanDonationData);
            AddTask<clanLevelConfig>(tasks, clanLevelConfigData);
            AddTask<clanFarmDataMatrix>(tasks, clanFarmDataList);
            AddTask<clanRoles>(tasks, clanRolesList);
            AddTask<loadingScreenHints>(tasks, loadingScreenHintsList);
            AddTask<clanWarsUpgradeData>(tasks, clanWarsUpgradeDataList);
            AddTask<clanWarsRequestData>(tasks, clanWarsRequestDataList);

            foreach (var task in tasks)
            {
                yield return task;
            }

            // The raw lists are complete at this point, but the lookups are not built yet.
            status = DataStatus.Downloaded;
            // Each call replaces the previous dictionary with a new case-insensitive one.
            TurnListIntoDictioanry(statMods, out statModsDictionary);
            TurnListIntoDictioanry(units, out unitsDictionary);
            TurnListIntoDictioanry(weapons, out weaponsDictionary);
            TurnListIntoDictioanry(attacks, out attacksDictionary);
            TurnListIntoDictioanry(heals, out healsDictionary);
            TurnListIntoDictioanry(commanderData, out commanderDataDictionary);
            TurnListIntoDictioanry(luckyBoxes, out luckyBoxDictionary);
            TurnListIntoDictioanry(rewardDataList, out rewardDictionary);
            TurnListIntoDictioanry(globalVariables, out globalVariableDictionary.dictionary);
            TurnListIntoDictioanry(multiplayerBotData, out multiplayerBotDataDictionary);
            TurnListIntoDictioanry(missionData, out missionDataDictionary);
            TurnListIntoDictioanry(stringTable, out stringDictionary);
            TurnListIntoDictioanry(achievementDataList, out achievementDictionary);
            TurnListIntoDictioanry(challengeEventList, out challengeEventDataDictionary);
            TurnListIntoDictioanry(specialOfferList, out specialOfferDataDictionary);
            TurnListIntoDictioanry(conditionTutorialData, out conditionTutorialDataDic);
            TurnListIntoDictioanry(clanDonationData, out clanDonationDataDictionary);
            TurnListIntoDictioanry(specialRulesList, out specialMatchRuleDatas);

            // Created fresh so that a reload does not hit duplicate keys from an earlier run.
            weaponEffectsDictionary = new Dictionary<string, weaponEffectData>();
            foreach(KeyValuePair<string, damageData> entry in attacksDictionary)
            {
                weaponEffectsDictionary.Add(entry.Key, entry.Value as weaponEffectData);
            }

            foreach (KeyValuePair<string, healData> entry in healsDictionary)
            {
                weaponEffectsDictionary.Add(entry.Key, entry.Value as weaponEffectData);
            }

            // Bots are added before missions, so a repeated key shows up while the missions are
            // being added.
            allBotDataDictionary = new Dictionary<string, multiplayerBotData>();

            foreach (KeyValuePair<string, multiplayerBotData> entry in multiplayerBotDataDictionary)
            {
                allBotDataDictionary.Add(entry.Key, entry.Value);
            }

            foreach (KeyValuePair<string, missionData> entry in missionDataDictionary)
            {
                allBotDataDictionary.Add(entry.Key, entry.Value as multiplayerBotData);
            }

            arenaDataDictionary = new Dictionary<int, arenaData>();

            foreach(arenaData arena in arenaDataList)
            {
                // Indexed by arena number so it can be looked up by the value stored in the
                // profile.
                arenaDataDictionary.Add(arena.Arena, arena);
            }

            // Needs cardUpgradeMatrices, which is filled by the task loop above.
            PrepareUpgradeMatrix();

            // Drops the loader and marks the data usable before anything that reacts to the data
            // is started.
            dataLoader = null;
            status = DataStatus.Ready;

            //Display all the extra stuff that needs activating
            onlineServices.gameObject.SetActive(true);

            new MisaLio.Base.CoroutineManager();

            // Subscribers run only after every dictionary and the upgrade table exist.
            OnDataReady();
        }

        yield return null;
    }

    /// <summary>
    /// Keys compare case-insensitively. A duplicate or null uniqueID throws inside Add, is logged
    /// and skipped, so the first entry wins. For example, "Archer" followed by "archer" keeps
    /// "Archer".
    /// </summary>
    void TurnListIntoDictioanry<T>(List<T> list, out Dictionary<string, T> dictionary) where T : IUniqueId
    {
        dictionary = new Dictionary<string, T>(StringComparer.OrdinalIgnoreCase);

        foreach (T item in list)
        {
            try
            {
                dictionary.Add(item.uniqueID, item);
            }
            catch(Exception e)
            {
                Debug.LogErrorFormat("[SSLog] TurnListIntoDictioanry has exceptions - key : {0}, {1}", item.uniqueID, e.Message);
            }
        }
    }

    /// <summary>
    /// Keys strings by the (uniqueID, category) pair, so the same ID may appear once per category.
    /// An exact duplicate pair is logged and skipped.
    /// </summary>
    void GenerateStringDB()
    {
        stringDB = new Dictionary<Tuple<string, string>, StringTable>();

        foreach (StringTable stb in stringTable)
        {
            var key = new Tuple<string, string>(stb.uniqueID, stb.category);

            try
            {
                stringDB.Add(key, stb);
            }
            catch (Exception e)
            {
                Debug.LogErrorFormat("[SSLog] GenerateStringDB has exceptions - key : {0}, {1}", stb.uniqueID, e.Message);
            }
        }
    }

    /// <summary>
    /// The bundle file name is typeof(T).ToString(), the full type name. For unitData declared
    /// outside any namespace, that is "unitData".
    /// </summary>
    void AddTask<T>(System.Collections.Generic.List<System.Collections.IEnumerator> tasks,
        List<T> container) where T : new()
    {
        string bundleName = typeof(T).ToString();
        tasks.Add(dataLoader.LoadAssetBundleJSONFile(bundleName, container));
    }

    /// <summary>
    /// Each row of cardUpgradeMatrices is one upgrade level. For each rarity, only rows whose card
    /// Amount is greater than 0 are appended. Example: common amounts 2, 4 and 0 give two common
    /// entries and a MaxLevel of 2.
    /// </summary>
    void PrepareUpgradeMatrix()
    {
        upgrades = new UpgradeData[4];
        int size = cardUpgradeMatrices.Count;

        UpgradeData commonUpgs = new UpgradeData();
        UpgradeData rareUpgs = new UpgradeData();
        UpgradeData epicUpgs = new UpgradeData();
        UpgradeData legendaryUpgs = new UpgradeData();

        for (int i = 0; i < size; i++)
        {
            UpgradeCostData commonDat = new UpgradeCostData();
            commonDat.cardCost = cardUpgradeMatrices[i].common_Amount;
            commonDat.scCost = cardUpgradeMatrices[i].common_Gold;
            commonDat.xpReward = cardUpgradeMatrices[i].common_XP;
            if(cardUpgradeMatrices[i].common_Amount > 0)
            {
                commonUpgs.upgradeCosts.Add(commonDat);
            }

            UpgradeCostData rareDat = new UpgradeCostData();
            rareDat.cardCost = cardUpgradeMatrices[i].rare_Amount;
            rareDat.scCost = cardUpgradeMatrices[i].rare_Gold;
            rareDat.xpReward = cardUpgradeMatrices[i].rare_XP;
            if(cardUpgradeMatrices[i].rare_Amount > 0)
            {
                rareUpgs.upgradeCosts.Add(rareDat);
            }

            UpgradeCostData epicDat = new UpgradeCostData();
            epicDat.cardCost = cardUpgradeMatrices[i].epic_Amount;
            epicDat.scCost = cardUpgradeMatrices[i].epic_Gold;
            epicDat.xpReward = cardUpgradeMatrices[i].epic_XP;
            if(cardUpgradeMatrices[i].epic_Amount > 0)
            {
                epicUpgs.upgradeCosts.Add(epicDat);
            }

            UpgradeCostData legendaryDat = new UpgradeCostData();
            legendaryDat.cardCost = cardUpgradeMatrices[i].special_Amount;
            legendaryDat.scCost = cardUpgradeMatrices[i].special_Gold;
            legendaryDat.xpReward = cardUpgradeMatrices[i].special_XP;
            if(cardUpgradeMatrices[i].special_Amount > 0)
            {
                legendaryUpgs.upgradeCosts.Add(legendaryDat);
            }

        }

        //Adding a toatl number of upgrade levels for use in display and for search purposes
        commonUpgs.MaxLevel = commonUpgs.upgradeCosts.Count;
        // MaxLevel is the number of entries kept for each rarity, which GetUpgradeInfo also uses
        // as the upper bound on levels.
        rareUpgs.MaxLevel = rareUpgs.upgradeCosts.Count;
        epicUpgs.MaxLevel = epicUpgs.upgradeCosts.Count;
        legendaryUpgs.MaxLevel = legendaryUpgs.upgradeCosts.Count;

        // The order here fixes the rarity index used by GetUpgradeInfo: 0 common, 1 rare, 2 epic,
        // 3 the special columns.
        upgrades[0] = commonUpgs;
        upgrades[1] = rareUpgs;
        upgrades[2] = epicUpgs;
        upgrades[3] = legendaryUpgs;
    }

    #endregion
    #region Logic utility functions

    /// <summary>
    /// Re-evaluates the arena from the current trophies before returning it, which may change it
    /// and save the profile.
    /// </summary>
    public int getArenaLevel()
    {
        updateArenaLevel();
        return playerProfile.arenaLevel;
    }

    /// <summary>
    /// Finds the list index of the current arena, falling back to index 0. It promotes while
    /// trophies reach GoUp, demotes while they fall below GoDown, and calls itself after each step
    /// so several thresholds can be crossed in one call. Example: arenas 1, 2 and 3 with GoUp 400
    /// and 800, arena 1 and 900 trophies: it moves to 2, then the nested call moves to 3.
    /// </summary>
    public void updateArenaLevel()
    {
        // first check what arena we are in
        int currArenaValue = 0;//defaults to the first arena so 0 will always be the default

        for (int i = 0; i < arenaDataList.Count; i++)
        {
            if (arenaDataList[i].Arena == playerProfile.arenaLevel)
            {
                currArenaValue = i;
                break;
            }
        }

        // An arenaLevel of 0 always promotes. With no entry whose Arena is 0, the search stays at
        // index 0, so this step moves to index 1.
        if ((playerProfile.trophies >= arenaDataList[currArenaValue].GoUp) || playerProfile.arenaLevel == 0)
        {
            // data is sorted so increment - do not search through entire dictionary

            currArenaValue++;
            playerProfile.arenaLevel = arenaDataList[currArenaValue].Arena;

            // Promotion raises OnNewArena only when the new arena is above the highest one
            // recorded for achievements; the record is then raised with SetToHighestValue.
            int highestArena = AchievementDataCollectorHandler.Instance.GetValueForEntry<int>("HighestArena");
            if (playerProfile.arenaLevel > highestArena)
            {
                OnNewArena(playerProfile.arenaLevel, true);
            }

            updateArenaLevel();

            AchievementDataCollectorHandler.Instance.SetToHighestValue("HighestArena", playerProfile.arenaLevel);
            arenaRankedUp = true;
            // Every promotion step saves the profile, and the collected achievement data is pushed
            // once that save answers.
            SaveProfileToServer((updated) =>
            {
                AchievementDataCollectorHandler.Instance.UpdateBackendWithCollectedData();
            });
        }

        // Checks against the arena at this call's own index, even after a nested call has moved
        // the profile on.
        if (playerProfile.trophies < arenaDataList[currArenaValue].GoDown)
        {
            currArenaValue--;
            playerProfile.arenaLevel = arenaDataList[currArenaValue].Arena;

            // Demotion always raises the event with false, without checking the recorded highest
            // arena.
            OnNewArena(playerProfile.arenaLevel, false);

            updateArenaLevel();

            SaveProfileToServer((updated) =>
            {
            });
        }
    }

    // Only gets updated when client asks it and only once per entry
    public UpgradeInformation GetUpgradeInfo(string id, int level = -1, ProfileData alternateProfile = null)
    {
        // alternateProfile lets the same calculation run on another player's profile. An unknown
        // unit ID makes the unitsDictionary indexer throw.
        ProfileData playerFile = alternateProfile == null ? playerProfile : alternateProfile;

        UpgradeInformation upInfo = new UpgradeInformation();
        upInfo.unit = instance.unitsDictionary[id];
        if (playerFile.cardCollection.ContainsKey(id))
        {
            upInfo.cardInfo = playerFile.cardCollection[id];
        }
        else
        {
            // Returns null when the profile does not own the card.
            return null;
        }

        if (upInfo.unit.rarity >= 0)
        {
            // A level of -1 means the card's own current level.
            int lvl = level == -1 ? upInfo.cardInfo.level : level;            

            // At or past the table size (the maximum level), upgInfo is left unset. Example: a
            // common table with 3 entries and card level 3 gives no upgrade cost.
            if (lvl < instance.upgrades[upInfo.unit.rarity].upgradeCosts.Count)
            {
                
                upInfo.upgInfo = instance.upgrades[upInfo.unit.rarity].upgradeCosts[lvl];
            }
        }
        else
        {
            // A negative rarity also returns null.
            upInfo = null;
        }

        return upInfo;
    }

    /// <summary>
    /// Returns the band whose [xpBase, xpNext) range contains the player's XP. If none matches, it
    /// returns the band with the highest xpBase. Example: bands 0-100, 100-250 and 250-500 with 600
    /// XP return the 250 band. It returns null with no profile or no bands.
    /// </summary>
    public playerLevelConfig GetPlayerLevelInfo()
    {
        if (playerProfile == null)
            return null;

        int playerXP = playerProfile.xp;
        playerLevelConfig currentLevelInfo = null;
        playerLevelConfig maxLevelInfo = null;

        foreach (playerLevelConfig item in playerLevelConfigs)
        {
            if (playerXP >= item.xpBase && playerXP < item.xpNext)
            {
                currentLevelInfo = item;
                break;
            }
            else
            {
                // The highest band is tracked only over bands checked before a match. When nothing
                // matches, every band has been checked.
                if (maxLevelInfo == null || maxLevelInfo.xpBase < item.xpBase)
                {
                    maxLevelInfo = item;
                }
            }
        }

        if (currentLevelInfo == null)
        {
            currentLevelInfo = maxLevelInfo;
        }

        return currentLevelInfo;
    }

    /// <summary>
    /// Same band search as GetPlayerLevelInfo, for any XP value. It needs at least one band,
    /// otherwise currentLevelInfo is null when playerLevel is read.
    /// </summary>
    public int GetLevelForXP(int xp)
    {
        playerLevelConfig currentLevelInfo = null;
        playerLevelConfig maxLevelInfo = null;

        foreach (playerLevelConfig item in playerLevelConfigs)
        {
            if (xp >= item.xpBase && xp < item.xpNext)
            {
                currentLevelInfo = item;
                break;
            }
            else
            {
                if (maxLevelInfo == null ||
                    maxLevelInfo.xpBase < item.xpBase)
                {
                    maxLevelInfo = item;
                }
            }
        }

        if (currentLevelInfo == null)
        {
            currentLevelInfo = maxLevelInfo;
        }

        return currentLevelInfo.playerLevel;
    }

    /// <summary>
    /// Returns the matching level's xpBase plus 1, for example 251 for a level starting at 250. It
    /// returns 0 when no band has that level.
    /// </summary>
    public int GetXPForLevel(int level)
    {
        int returnXP = 0;

        for(int i = 0; i < playerLevelConfigs.Count; i++)
        {
            if(level == playerLevelConfigs[i].playerLevel)
            {
                returnXP = playerLevelConfigs[i].xpBase + 1;
                break;
            }
        }

        return returnXP;
    }

    [Obsolete("Use StringUtility.GetMissionName instead.")]
    public LocalisationEntry GetMissionName(string id)
    {
        return findLocalisation("LocalisationEntries/Missions/" + id + "_name");
    }

    /// <summary>
    /// Loads the entry from Resources. When it is missing, it logs a warning and returns an empty
    /// initialised entry instead of null.
    /// </summary>
    private LocalisationEntry findLocalisation(string searchString)
    {
        LocalisationEntry entry = ScriptableObject.CreateInstance<LocalisationEntry>();

        entry = Resources.Load<LocalisationEntry>(searchString);

        //fix for missing localisations to stop client crashing
        if (entry == null)
        {
            Debug.LogWarning("COULD NOT FIND LOCALISATION FOR : " + searchString);
            entry = ScriptableObject.CreateInstance<LocalisationEntry>();
            LocalisationEntryDataHolder data = new LocalisationEntryDataHolder();
            entry.Init(data);
        }

        return entry;
    }

    /// <summary>
    /// Skips disabled achievements and calls the callback synchronously with the rest, in list
    /// order.
    /// </summary>
    public void RequestAchievementData(Action<List<AchievementInfo>> callback)
    {
        List<AchievementInfo> achievementInfos = new List<AchievementInfo>();

        foreach (achievementData data in achievementDataList)
        {
            if (!data.enabled)
                continue;


            AchievementInfo temp = AchievementDataCollectorHandler.Instance.GetAchievementInfoForElement(data);
            achievementInfos.Add(temp);
        }

        callback(achievementInfos);
    }

    public void SendGiftRequest(string itemID, Action<bool> callback)
    {
        onlineServices.SendClanGiftRequest(itemID, callback);
    }

    public void SendCardToClanMember(string receiverID, string itemID, int amountToDonate, Action<bool, string, int> callback)
    {
        onlineServices.SendCardToClanMember(receiverID, itemID, amountToDonate, callback);
    }

    public void RequestGlobalClanLeaderboard(Action<bool, List<ClanData>, LadderInfo> callback)
    {
        onlineServices.RequestGlobalClanLeaderboard(callback);
    }

    public void EditClanInfo(ClanData data, Action<bool> callback)
    {
        onlineServices.EditClanInfo(data, callback);
    }

    /*
     *  Campaign
     */

    public List<missionData> RequestCampaignMission(int arenaLevel, int difficulty)
    {
        // Returns a new list of missions matching both arena and difficulty, in list order. It is
        // empty when nothing matches.
        List<missionData> data = new List<missionData>();

        List<missionData> missions = missionData.FindAll(x => x.arena == arenaLevel && x.difficulty == difficulty);

        data.AddRange(missions);

        return data;
    }

    /// <summary>
    /// Returns 0 when there are no stats at all or the mission has never been recorded.
    /// </summary>
    public int GetCurrentCampaignProgress(string missionId)
    {
        if (playerProfile.campaignMissionStats == null)
        {
            return 0;
        }

        if (playerProfile.campaignMissionStats.ContainsKey(missionId))
        {
            return playerProfile.campaignMissionStats[missionId];
        }

        return 0;
    }

    /// <summary>
    /// Zero points does nothing and calls neither callback. Otherwise it keeps the best local
    /// score, unlocks the mission's hero once, sends the points to the backend and waits for either
    /// answer. An unknown missionId makes the dictionary lookup throw.
    /// </summary>
    public IEnumerator UpdatePlayerCampaignProgress(string missionId, int points, Action successCallback, Action errorCallback)
    {
        if (points != 0)
        {
            // Update client profile

            if (playerProfile.campaignMissionStats == null)
            {
                playerProfile.campaignMissionStats = new Dictionary<string, int>();
            }

            if (playerProfile.campaignMissionStats.ContainsKey(missionId))
            {
                // Keeps the higher score. Example: a stored 2 and new points 1 leave 2.
                playerProfile.campaignMissionStats[missionId] = Math.Max(playerProfile.campaignMissionStats[missionId], points);
            }
            else
            {
                playerProfile.campaignMissionStats.Add(missionId, points);
            }

            missionData data = missionDataDictionary[missionId];

            if (!string.IsNullOrEmpty(data.unlockHero))
            {
                if (playerProfile.CommanderCollection == null)
                {
                    playerProfile.CommanderCollection = new List<string>();
                }

                if (!playerProfile.CommanderCollection.Contains(data.unlockHero))
                {
                    // NewCommanderId is set only the first time this hero is added.
                    playerProfile.NewCommanderId = data.unlockHero;
                    playerProfile.CommanderCollection.Add(data.unlockHero);
                }
            }

            bool done = false;
            // The backend receives the points from this run, not the best stored score.
            BackendManager.Instance.UpdateCampaignProgress(missionId, points, () =>
            {
                done = true;
                successCallback();
            }, () =>
            {
                done = true;
                errorCallback();

                Debug.LogError("Unable to update campaign progress!");
            });

            // Waits until the backend answers, with either success or error.
            yield return new WaitUntil(() =>
            {
                // Waits until done becomes true, which happens when either backend callback has
                // run.
                bool waited = true;
                return (done == waited);
            });
        }

        yield return 0;
    }

    public void RechargeBattleChestCounter(Action<bool> callback)
    {
        onlineServices.RechargeBattleChestCounter(callback);
    }

    #endregion

    /// <summary>
    /// Picks an icon and a localised title from the reward type code. An unknown type returns a
    /// null icon and an empty title, and "skin" returns an icon with no title.
    /// </summary>
    public RewardUIConfig getIconAndNameForReward(rewardData reward, bool freeImage = false)
    {
        RewardUIConfig config = new RewardUIConfig();
        Sprite toReturn = null;
        string title = string.Empty;

        switch (reward.type)
        {

            case "lb":
                if (reward.itemID != null)
                {
                    // An unknown box ID leaves the icon null. When the free icon is missing, the
                    // regular one is tried.
                    var box = luckyBoxDictionary.GetValueOrNull(reward.itemID);
                    if (box != null)
                    {
                        title = StringUtility.GetLocalizedString(box.name + "_name");
                        toReturn = GetUnitIcon(box.name, freeImage);
                        if(toReturn == null && freeImage)
                        {
                            toReturn = GetUnitIcon(box.name, false);
                        }
                    }
                }
                break;

            case "plb":
                // Unlike "lb", this indexer throws when the box ID is not in the dictionary.
                luckyBoxData savedBoxData = luckyBoxDictionary[reward.itemID];
                title = StringUtility.GetLocalizedString(savedBoxData.name + "_name");
                toReturn = GetUnitIcon(savedBoxData.name, false);

                break;

            case "sc":
                // A free reward of at most 1 coin uses the item-style box icon; any other amount
                // uses the plain UI coin.
                if (freeImage && reward.amount <= 1)
                {
                    toReturn = GetIconAtFolder("UnitIcons", "coin_box_item");
                }
                else
                {
                    toReturn = GetIconAtFolder("UI", "ui_coin_icon");
                }
                title = StringUtility.GetLocalizedString(reward.type + "_name");
                break;
            case "hc":
                toReturn = GetIconAtFolder("UI", "ui_gem_icon");
                title = StringUtility.GetLocalizedString(reward.type + "_name");
                break;
            case "xp":
                toReturn = GetIconAtFolder("UI", "ui_xp_icon");
                // Looks up the raw type as the key, without the "_name" suffix used by the other
                // cases.
                title = StringUtility.GetLocalizedString(reward.type);
                break;
            case "card":
                toReturn = GetUnitIcon(reward.itemID, false);
                title = StringUtility.GetLocalizedString(reward.itemID + "_name");
                break;
            case "skin":
                toReturn = GetUnitIcon(reward.itemID, false);
                break;
        }
        config.icon = toReturn;
        config.name = title;
        return config;
    }

    #region GameModeText

    /// <summary>
    /// Order matters: GameMode value 1 maps to index 0, value 2 to index 1, and so on.
    /// </summary>
    public static readonly List<string> GAMEMODES_LOCA_TAGS = new List<string>
    {
        "domination",
        "conquest",
        "openCombat",
        "siege",
    };

	public string GetLocaTagForGameMode(GameMode mode)
	{
        // Example: a mode value of 3 gives index 2, "openCombat". An out-of-range value logs the
        // index and falls back to the first tag.
        int index = (int)mode - 1;
        if(index < 0 || index >= GAMEMODES_LOCA_TAGS.Count)
        {
            Debug.LogError("GlobalAppData: Mode with id: " + index + " is not a valid gamemode!");
            index = 0;
        }

        string loca = GAMEMODES_LOCA_TAGS[index];
        return loca;
	}

	public string GetLocalizedTextForGameMode(GameMode mode)
	{
		string loca = GetLocaTagForGameMode(mode);

		return StringUtility.GetLocalizedString(loca);
	}

    #endregion
    /// <summary>
    /// Shows a popup with no cancel button. Confirming it restarts the app.
    /// </summary>
    public void ShowTimeOutError()
    {
        PopupData data;

        data.headerText = StringUtility.GetLocalizedString("Err_header");
        data.bodyText = StringUtility.GetLocalizedString("Err_unableToConnectToServer");
        data.bCancel = false;
        data.callback = (confirm) =>
        {
            AlmeliaUtility.RestartApp();
        };
        ShowPopup(data);
    }

    /// <summary>
    /// The popup is dropped when no popup manager has been assigned.
    /// </summary>
    public void ShowPopup(PopupData data)
    {
        if (popupManagerInstance == null)
            return;

        popupManagerInstance.AddPopup(data);
    }

    /// <summary>
    /// The values rise as loading progresses, and only Ready counts as success in PrepareGameData.
    /// </summary>
    public enum DataStatus
    {
        NotReady = 0,
        Downloaded = 1,
        Ready = 2,
    }
}
