using System;
using System.Collections;
using System.Collections.Generic;
using Firebase.Messaging;
using Stratosphere;
using UnityEngine;
using UnityEngine.SceneManagement;
using WarzoneEnum = Warzone.Helper.EnumHelper;

/// <summary>
/// Only one copy is meant to exist per process: Start keeps the first instance in Instance and
/// destroys later copies. The static flags and events below are shared by all copies and outlive
/// the object, so anything reset per session has to be reset explicitly, as OnDestroy does for
/// ProfileIsReady.
/// </summary>
public class BackendManager : MonoBehaviour
{
    /// <summary>
    /// PlayerPrefs key holding the login method as an int. The CurrentLoginMethod getter maps a
    /// stored 1 to Social, any other stored number to Device, and an absent key to None.
    /// </summary>
    private const string KEY_LOGIN_METHOD = "IsSocial";
    /// <summary>
    /// Key that cloud code puts into result.response to report a logical failure. Such replies
    /// still arrive through the success callback, so handlers check for this key before reading any
    /// other field.
    /// </summary>
    private const string ERROR_MSG_CODE   = "ERROR_MSG";
    /// <summary>
    /// Only when false does InitializeGoogleCloudMessaging subscribe OnTokenReceived and
    /// OnMessageReceived to Firebase messaging; OnTokenReceived is the handler that gives pushID
    /// its value.
    /// </summary>
    [SerializeField]
    private bool useGCM;
    [SerializeField]
    private string googleAppID;

    /// <summary>
    /// HandleServerSelection picks one of these assets: presentationSetting for ServerType.Review,
    /// trailerSetting for ServerType.Trailer, and liveSetting for any other server type, including
    /// when no version config matches.
    /// </summary>
    [SerializeField]
    private GameSparksSettings presentationSetting;

    [SerializeField]
    private GameSparksSettings trailerSetting;

    [SerializeField]
    private GameSparksSettings internalSetting;

    [SerializeField]
    private GameSparksSettings liveSetting;
    /// <summary>
    /// Each static event starts with an empty delegate, so raising it never needs a null check even
    /// when nobody has subscribed. Because the events are static, subscriptions outlive any single
    /// BackendManager.
    /// </summary>
    public static event Action OnPlayerProfileLoaded = delegate { };
    /// <summary>
    /// Raised by CreateClan with the new clan ID from the server, the requested clan name and the
    /// emblem ID, and only when the upsert reply is non-null.
    /// </summary>
    public static event Action<string, string, int> OnClanCreated = delegate{};
    /// <summary>
    /// Raised by JoinClan with the joined clan ID, after the caller's callback has already run.
    /// </summary>
    public static event Action<string> OnClanJoined = delegate{};
    /// <summary>
    /// Raised by LeaveClan with the clan ID the profile held before it was cleared, again after the
    /// caller's callback.
    /// </summary>
    public static event Action<string> OnClanLeft = delegate{};

    /// <summary>
    /// Set by the first instance to run Start, and cleared in OnDestroy only when it still refers
    /// to that instance. Several methods, such as BuySpecialOffer, call back through it.
    /// </summary>
    public static BackendManager Instance;
    /// <summary>
    /// Set to true by OnLoginSuccess as soon as a login path succeeds, before the profile is
    /// loaded; nothing in this class sets it back to false.
    /// </summary>
    public static bool Authenticated { get; set; }
    /// <summary>
    /// Signals that the login attempt has finished, not that it succeeded. OnLoginFailed and the
    /// failed profile load both set it to true, so readers must also check GetLastError or the
    /// profile.
    /// </summary>
    public static bool ProfileIsReady { get; private set; }
    /// <summary>
    /// Written only by EvaluateServiceStatus: true when the server reports an inactive service for
    /// a newer version, false when the status request yields null.
    /// </summary>
    public static bool IsRunningMaintenance { get; private set; }
    /// <summary>
    /// Set to true by EvaluateServiceStatus when the server is active and reports a newer version.
    /// No code here sets it back to false, so once raised it stays raised for the rest of the
    /// process.
    /// </summary>
    public static bool IsUpdateAvailable { get; private set; }
    public static bool IsOffline
    {
        get;
        private set;
    }

    /// <summary>
    /// Raised by UpgradeCard after its success callback, with the card ID, the XP gained (new XP
    /// minus the XP held before the request) and the card's new level.
    /// </summary>
    public static event Action<string, int, int> OnCollectCardUpgrade = delegate{ };

    /// <summary>
    /// Created with the manager and read by IsFree and CanGetOneTimeReward, which look up a
    /// challenge's uniqueID in its free list and its one-time reward list.
    /// </summary>
    private ChallengeManager challengeManager = new ChallengeManager();

    /// <summary>
    /// Static so GetLastError works without an instance. Every failed login path sets it to
    /// LoginFailed, and nothing in this class sets it back to S_OK after a later success.
    /// </summary>
    static BackendErrorCode lastErrorCode = BackendErrorCode.S_OK;

    #region Login Method
    /// <summary>
    /// Kept in PlayerPrefs rather than in a field so the choice survives restarts. StartLogin reads
    /// it to decide whether a failed social login may fall back to a device login.
    /// </summary>
    public static LoginMethodType CurrentLoginMethod
    {
        get
        {
            if (PlayerPrefs.HasKey(KEY_LOGIN_METHOD))
            {
                // Only the value 1 counts as Social. The setter stores the enum cast to int, so
                // this mapping relies on LoginMethodType.Social having that integer value.
                var isSocial = PlayerPrefs.GetInt(KEY_LOGIN_METHOD) == 1 ? LoginMethodType.Social : LoginMethodType.Device;
                return isSocial;
            }
            else
            {
                // A missing key means no login method has been recorded yet on this device.
                return LoginMethodType.None;
            }
        }
        set
        {
            var loginMethodValue = (int)value;
            Debug.LogFormat("[SSLog] Set CurrentLoginMethod:{0}", loginMethodValue);
            PlayerPrefs.SetInt(KEY_LOGIN_METHOD, loginMethodValue);
            Debug.Log("[SSLog] ISSocial to " + loginMethodValue);
            // Save writes PlayerPrefs to disk at once, so the login method is kept even if the app
            // is killed before Unity's usual save on quit.
            PlayerPrefs.Save();
        }
    }
    #endregion

    #region Private Members
    /// <summary>
    /// Push token from Firebase, stored statically by OnTokenReceived. RegisterPushID sends it only
    /// when it is non-empty, so a token that arrives after the login has succeeded is not
    /// registered until the next successful login.
    /// </summary>
    private static string pushID
    {
        get; set;
    }
    #endregion Private Members

    /// <summary>
    /// Exposes the per-instance challenge manager; IsFree and CanGetOneTimeReward go through this
    /// property rather than the field.
    /// </summary>
    public ChallengeManager MyChallengeManager {
        get { return this.challengeManager; }
    }

    /// <summary>
    /// Runs before Start on every copy, including duplicates that Start later destroys. This means
    /// the server settings are applied to this object's GameSparksUnity before any login can begin.
    /// </summary>
    void Awake()
    {
        this.HandleServerSelection();

        // Each copy adds these handlers, and OnDestroy removes one of each again. That keeps the
        // number of AlmeliaDDNAManager subscriptions balanced when duplicates are destroyed.
        OnClanCreated += AlmeliaDDNAManager.OnClanCreated;
        OnClanJoined += AlmeliaDDNAManager.OnClanJoined;
        OnClanLeft += AlmeliaDDNAManager.OnClanLeft;
    }

    // Use this for initialization
    void Start()
    {
        // Keeps the first manager alive across scene loads and removes any later copy.
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (Instance != this)
        {
            // Unity destroys the object at the end of the frame, so the rest of Start still runs
            // on a duplicate; its subscriptions below are undone by its own OnDestroy.
            Destroy(gameObject);
        }
        GlobalAppData.instance.OnDataReady += HandleDataReady;
        // Subscribed in Start rather than in Awake, unlike the clan events; OnDestroy removes it
        // together with the others.
        OnCollectCardUpgrade += AlmeliaDDNAManager.OnCollectCardUpgrade;
    }

    /// <summary>
    /// These events are static and outlive this object. Removing the handlers keeps a later
    /// BackendManager from adding a second copy, which would deliver every event to
    /// AlmeliaDDNAManager twice.
    /// </summary>
    void OnDestroy()
    {
        OnClanCreated -= AlmeliaDDNAManager.OnClanCreated;
        OnClanJoined -= AlmeliaDDNAManager.OnClanJoined;
        OnClanLeft -= AlmeliaDDNAManager.OnClanLeft;
        OnCollectCardUpgrade -= AlmeliaDDNAManager.OnCollectCardUpgrade;

        // Destroying a duplicate must not clear the reference to the surviving manager.
        if (Instance == this)
        {
            Instance = null;
        }
        // A restart destroys this manager; the next one loads the profile afresh.
        ProfileIsReady = false;
    }

    /// <summary>
    /// Chooses the GameSparks settings for this build by matching the running platform and the
    /// exact game version against GlobalAppData.instance.versionConfig, so that list must already
    /// be loaded when Awake runs. The platform key is "Windows" only for the Windows player and
    /// "Android" for every other platform, editors and iOS included. For example, a Windows player
    /// whose version equals an entry with platform "Windows" uses that entry's server value; with
    /// no matching entry the default Live server and liveSetting are used.
    /// </summary>
    void HandleServerSelection()
    {
        ServerType serverType = ServerType.Live;
        string thisPlatform = "Android";

        if (Application.platform == RuntimePlatform.WindowsPlayer)
        {
            thisPlatform = "Windows";
        }
        // CompareTo must return 0, so only an exactly equal version selects an entry, and the
        // first matching entry in list order wins.
        versionConfig config = GlobalAppData.instance.versionConfig.Find(x => x.platform == thisPlatform && GameVersion.CompareTo(x.version) == 0);
        if (config != null)
        {
            // config.server holds the server type as a number and is cast directly, so the config
            // numbering must follow ServerType's integer values.
            serverType = (ServerType)config.server;
        }


        GameSparksSettings settings = null;
        // Review and Trailer are the only server types with their own settings here; every other
        // ServerType value falls through to the live settings.
        switch (serverType)
        {
            case ServerType.Review:
                settings = presentationSetting;
                break;
            case ServerType.Trailer:
                settings = trailerSetting;
                break;
            default:
                settings = liveSetting;
                GameSparksSettings.SetInstance(liveSetting);
                break;
        }

        // The chosen settings are applied both globally and to the GameSparksUnity component. That
        // component must be attached to this same GameObject, or GetComponent returns null.
        GameSparksSettings.SetInstance(settings);
        GameSparksUnity gameSparksUnity = this.GetComponent<GameSparksUnity>();
        gameSparksUnity.settings = settings;

        // Cleared for every server type, whichever settings were chosen.
        GameSparksSettings.PreviewBuild = false;
    }

    void HandleDataReady()
    {

    }

    #region Login
    /// <summary>
    /// Initializes the backend API and messaging, then picks a login path by platform. Every path
    /// ends in OnLoginSuccess or OnLoginFailed, which invoke callback once with true or false. On a
    /// platform not listed in the switch, nothing is attempted and callback is never invoked.
    /// </summary>
    public void StartLogin(Action<bool> callback)
    {
        Debug.Log("[SSLog] StartLogin");

        InitializeAPI();

        switch (Application.platform)
        {
            // The macOS editor, the Windows editor and the Windows player always use a device
            // login, whatever login method is stored.
            case RuntimePlatform.OSXEditor:
                DeviceLogin(result =>
                {
                    if (result != null && result.success)
                    {
                        OnLoginSuccess(callback);
                    }
                    else
                    {
                        OnLoginFailed(callback);
                    }
                });
                break;
            case RuntimePlatform.WindowsEditor:
            case RuntimePlatform.WindowsPlayer:
                DeviceLogin(result =>
                {
                    if (result != null && result.success)
                    {
                        OnLoginSuccess(callback);
                    }
                    else
                    {
                        OnLoginFailed(callback);
                    }
                });
                break;
            case RuntimePlatform.Android:
                GoogleLoginManager.GoogleLogin(false, true, result =>
                {
                    // Success on Android is judged by errorType being S_OK, while the other
                    // platforms test result.success.
                    if (result != null && result.errorType == LoginErrorType.S_OK)
                    {
                        OnLoginSuccess(callback);
                    }
                    else
                    {
                        // A device login is tried only when the stored method is not Social. An
                        // account recorded as social therefore fails outright instead of signing
                        // in through a device ID, while a device with no stored method (None) also
                        // falls back.
                        if (CurrentLoginMethod == LoginMethodType.Social)
                        {
                            Debug.Log("[SSLog] Because this account is a social account, you always need social login .");
                            OnLoginFailed(callback);
                        }
                        else
                        {
                            Debug.Log("[SSLog] Device Login instead of Google Login.");
                            DeviceLogin(deviceLoginResult =>
                            {
                                if (deviceLoginResult != null && deviceLoginResult.success)
                                {
                                    OnLoginSuccess(callback);
                                }
                                else
                                {
                                    OnLoginFailed(callback);
                                }
                            });
                        }
                    }
                });
                break;
            case RuntimePlatform.IPhonePlayer:
                // Follows the same fallback rule as Android, with Game Center as the social login
                // and result.success as the success test.
                AlmeliaGameCenterLoginManager.Login(false, true, result =>
                {
                    if (result != null && result.success)
                    {
                        OnLoginSuccess(callback);
                    }
                    else
                    {
                        if (CurrentLoginMethod == LoginMethodType.Social)
                        {
                            Debug.Log("[SSLog] Because this account is a social account, you always need social login .");
                            OnLoginFailed(callback);
                        }
                        else
                        {
                            Debug.Log("[SSLog] Device Login instead of GameCenter Login.");
                            DeviceLogin(deviceLoginResult =>
                            {
                                if (deviceLoginResult != null && deviceLoginResult.success)
                                {
                                    OnLoginSuccess(callback);
                                }
                                else
                                {
                                    OnLoginFailed(callback);
                                }
                            });
                        }
                    }
                });
                break;
        }
    }

    /// <summary>
    /// Static accessor for lastErrorCode, meaningful after StartLogin has reported false. It
    /// carries LoginFailed both for a failed sign-in and for a failed profile load.
    /// </summary>
    public static BackendErrorCode GetLastError()
    {
       return lastErrorCode;
    }

    /// <summary>
    /// Delegates to BackendAPIWrapper, so the answer reflects the wrapper's state rather than
    /// anything tracked in this class.
    /// </summary>
    public bool IsAvailable()
    {
        return BackendAPIWrapper.IsAvailable();
    }
    #endregion

    #region RegisterPushKey
    /// <summary>
    /// Sends the stored push token to cloud code after a successful login; with no token yet, the
    /// call is skipped silently. The platform parameter is always "Android", whichever device runs
    /// the code, and the reply is only logged.
    /// </summary>
    private void RegisterPushID()
    {
        if (!string.IsNullOrEmpty(pushID))
        {
            string platform = "Android";
            Dictionary<string, string> param = new Dictionary<string, string>
            {
                { "platform", platform },
                { "pushID", pushID }
            };
            CallCloudCode("CC_RegisterPushID", param, response =>
            {
                Debug.LogFormat("[SSLog] CC_RegisterPushID:{0}", response.rawResult);
            });
        }
    }
    #endregion RegisterPushKey

    #region FireBase Messaging
    /// <summary>
    /// Called from InitializeAPI at the start of every StartLogin. When useGCM is false, it
    /// subscribes this manager's handlers to the static Firebase messaging events.
    /// </summary>
    private void InitializeGoogleCloudMessaging()
    {
        if (useGCM)
        {
        }
        else
        {
            FirebaseMessaging.TokenReceived += OnTokenReceived;
            FirebaseMessaging.MessageReceived += OnMessageReceived;
            Debug.Log("Initialized FireBase Messaging");
        }
    }

    /// <summary>
    /// Firebase may deliver the token at any time. It is only stored here and reaches the server on
    /// the next successful login through RegisterPushID.
    /// </summary>
    public void OnTokenReceived(object sender, TokenReceivedEventArgs token)
    {
        Debug.Log("[SSLog] Received Registration Token: " + token.Token);
        pushID = token.Token;
    }

    /// <summary>
    /// Only logs incoming messages. Each part (data serialized as JSON, raw data, notification
    /// title) is appended only when present, so a message with none of them logs just the prefix.
    /// </summary>
    public void OnMessageReceived(object sender, MessageReceivedEventArgs e)
    {
        if (e != null)
        {
            string message = "[SSLog] Received a new message: ";
            if (e.Message != null)
            {
                if (e.Message.Data != null)
                {
                    message += (" Data : " + JsonWrapper.SerializeObject(e.Message.Data));
                }
                if (e.Message.RawData != null)
                {
                    message += (" rawData : " + e.Message.RawData);
                }
                if (e.Message.Notification != null)
                {
                    message += (" title : " + e.Message.Notification.Title);
                }
            }
            Debug.Log(message);
        }
    }
    #endregion FireBase Messaging

    /// <summary>
    /// Turns a ServiceStatus into the static maintenance and update flags. A null status, meaning
    /// the request failed, clears IsRunningMaintenance and leaves IsUpdateAvailable unchanged.
    /// Otherwise AndroidVersion is used when non-empty, else version, on every platform. Only when
    /// the running GameVersion compares lower does status.active decide the flag: active true with
    /// a newer version sets IsUpdateAvailable, inactive sets IsRunningMaintenance. A version equal
    /// to the client's changes neither flag, even while the service is inactive.
    /// </summary>
    private void EvaluateServiceStatus(ServiceStatus status)
    {
        if (status == null)
        {
            IsRunningMaintenance = false;
            return;
        }

        // find highest version
        string highestVersion = status.version;

        highestVersion = string.IsNullOrEmpty(status.AndroidVersion) ? status.version : status.AndroidVersion;

        // A null version skips the comparison, so neither flag changes and a maintenance flag
        // raised earlier stays set.
        if (highestVersion != null && GameVersion.CompareTo(highestVersion) < 0)
        {
            if (status.active)
            {
                IsUpdateAvailable = true;
            }
            else
            {
                IsRunningMaintenance = true;
            }
        }
    }

    /// <summary>
    /// Runs the post-login chain in a fixed order: mark as authenticated, register the push token,
    /// fetch and evaluate the service status, then load the profile. The profile load waits for the
    /// status reply, and a failed status request still continues the chain because
    /// CheckServiceStatus reports it as null. On a failed profile load, Authenticated stays true
    /// while callback receives false.
    /// </summary>
    private void OnLoginSuccess(Action<bool> callback)
    {
        Authenticated = true;
        RegisterPushID();
        this.CheckServiceStatus(status =>
        {
            EvaluateServiceStatus(status);

            GetUserData(delegate (bool success, ProfileData profile)
            {
                if (success)
                {
                    // The profile becomes the shared player profile, and a clone is kept in
                    // ProfileData.Last so that later edits to the live profile do not change the
                    // snapshot.
                    GlobalAppData.instance.playerProfile = profile;
                    ProfileData.Last = profile.Clone();
                    // Keeps the last eight characters of userID, so an ID of 24 characters yields
                    // characters 17 to 24. An ID shorter than eight characters throws
                    // ArgumentOutOfRangeException inside this callback.
                    string tempID = profile.userID.Substring(profile.userID.Length - 8);
                    PlayerPrefs.SetString("playerID", tempID);
                    // Writes the default of 1 only when the key is missing, so a setting the
                    // player has already changed is kept.
                    if (!PlayerPrefs.HasKey("ShowRangeVis"))
                        PlayerPrefs.SetInt("ShowRangeVis", 1);
                    PlayerPrefs.Save();
                    // Subscribers run before ProfileIsReady becomes true, so a handler that checks
                    // ProfileIsReady still sees false.
                    OnPlayerProfileLoaded();
                    ProfileIsReady = true;
                    // The first periodic status check comes 30 seconds after login. The coroutine
                    // belongs to this MonoBehaviour and stops if it is destroyed or deactivated.
                    StartCoroutine(this.RunServiceChecker(30.0f));
                    callback(true);
                }
                else
                {
                    // A failed profile load is reported with the same error code and flag as a
                    // failed sign-in.
                    lastErrorCode = BackendErrorCode.LoginFailed;
                    ProfileIsReady = true;
                    callback(false);
                }
            });
        });
    }

    /// <summary>
    /// Shared failure exit for every login path: it records LoginFailed, marks the attempt as
    /// finished and reports false.
    /// </summary>
    private void OnLoginFailed(Action<bool> callback)
    {
        lastErrorCode = BackendErrorCode.LoginFailed;
        ProfileIsReady = true;
        callback(false);
    }

	#region Private Methods
    /// <summary>
    /// Must run before any request; StartLogin calls it on every login attempt.
    /// </summary>
    private void InitializeAPI()
    {
        BackendAPIWrapper.Initialize();
        InitializeGoogleCloudMessaging();
    }

    /// <summary>
    /// Signs in with a custom ID request; no fields of the request are set in this method. The
    /// result, which may be null, is passed through unchanged, and every caller treats null or
    /// success false as failure.
    /// </summary>
    void DeviceLogin(Action<LoginResult> callback)
    {
        var request = new LoginWithCustomIDRequest();

        BackendAPIWrapper.LoginWithCustomID(request, (result) =>
        {
            if (result != null && result.success)
            {
                LogUtil.Info(result);
            }
            else
            {
                // A null result logs an empty reason instead of an error type.
                Debug.LogErrorFormat("[SSLog] Device Login failed.{0}", result != null ? result.errorType.ToString() : string.Empty);
            }
            callback(result);
        }
        );
    }

    /// <summary>
    /// Reads the Google Play Games access token and only logs whether it was non-empty; the token
    /// itself is neither stored nor sent.
    /// </summary>
    void GetAccessToken()
    {
        string accessToken = GooglePlayGames.PlayGamesPlatform.Instance.GetAccessToken();
        if (!string.IsNullOrEmpty(accessToken))
        {
            Debug.Log("[SSLog] got the access token.");
        }
        else
        {
            Debug.Log("[SSLog] can't get the access token.");
        }
    }

    /// <summary>
    /// A null userData counts as failure, and the server time is fetched only after a successful
    /// load. A failed request also counts as failure, and result must be non-null.
    /// </summary>
    public void GetUserData(Action<bool, ProfileData> callback)
    {
        var request = new GetUserDataRequest();
        BackendAPIWrapper.GetUserData(request, (result) =>
        {
            bool success = false;

            if (result.userData != null)
            {
                success = true;
                GlobalAppData.instance.DownloadServerTime();
            }

            callback(success, result.userData);
        }, 
        (error) =>
        {
            LogUtil.Error(error);
            callback(false, null);
        });
    }

    /// <summary>
    /// Converts the whole profile to a dictionary and sends it. On success, ProfileData.Last is
    /// refreshed with a clone taken when the reply arrives, so changes made to userData while the
    /// request was in flight also end up in the snapshot. Failures only log and report false,
    /// leaving ProfileData.Last as it was.
    /// </summary>
    public void UpdateUserData(ProfileData userData, Action<bool> callback)
    {
        var userDataDictionary = GameDataLoader.ObjectToDictionary(userData);

        var request = new UpdateUserDataRequest()
        {
            userData = userDataDictionary
        };

        BackendAPIWrapper.UpdateUserData(request, (result) =>
        {
            Debug.Log(result);

            ProfileData.Last = userData.Clone();

            callback(true);
        },
        (error) =>
        {
            LogUtil.Error(error);
            callback(false);
        }
        );
    }

    /// <summary>
    /// Sends a single profile setting directly through the GameSparks LogEventRequest API instead
    /// of BackendAPIWrapper, using the event key CC_PartialUpdateUserConfig and the given path.
    /// Only a string or a boxed int is accepted as value: 5 is sent as a number and "on" as text. A
    /// long 5L or a float fails at once with callback(false), and no request is sent.
    /// </summary>
    public void PartialUpdateUserConfig(string path, object value, Action<bool> callback)
    {
        GameSparks.Api.Requests.LogEventRequest eventRequest = new GameSparks.Api.Requests.LogEventRequest();
        string serializedValue = JsonWrapper.SerializeObject(value);

        GameSparks.Core.GSRequestData gsValue = new GameSparks.Core.GSRequestData(serializedValue);

        eventRequest.SetEventKey("CC_PartialUpdateUserConfig")
                    .SetEventAttribute("path", path);

        if (value is string)
        {
            eventRequest.SetEventAttribute("value", value as string);
        }
        else if (value is int)
        {
            eventRequest.SetEventAttribute("value", Convert.ToInt32(value));
        }
        else
        {
            Debug.LogError("[SSLog] object/generics are not supported yet");
            callback(false);
            return;
        }

        // callback receives true exactly when the response reports no errors.
        eventRequest.Send((response) =>
        {
            callback(!response.HasErrors);
        });
    }
    #endregion Private Methods

    /// <summary>
    /// Fetches currencies through cloud code and converts the "currencies" GSData object into
    /// CurrencyData. A missing result or key gives callback(false, null). An exception during
    /// conversion is logged and reported the same way, so callback runs once for every reply that
    /// reaches the success path. No error callback is passed to CallCloudCode.
    /// </summary>
    public void GetCurrencies(Action<bool, CurrencyData> callback)
    {
        this.CallCloudCode("CC_GetCurrencies", null, result =>
        {
                try
                {
                    CurrencyData collectedData = null;
                    var success = false;
                    if (result != null && result.result != null)
                    {

                        var shopData = result.result.GetValueOrNull("currencies") as GameSparks.Core.GSData;
                        if (shopData != null)
                        {
                            collectedData = GameDataLoader.DictionaryToObject<CurrencyData>(shopData.BaseData);
                            success = true;
                        }
                    }
                    callback(success, collectedData);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    callback(false, null);
                }
            });
    }

    /// <summary>
    /// Asks the wrapper to unlink a social service. Only a successful unlink of Google or Game
    /// Center clears isSocialAccount on the local profile, and the PlayerPrefs login method is not
    /// changed here. resultCallback always receives the wrapper's result.
    /// </summary>
    public void SocialDisconnect(SocialServiceType socialType, Action<bool> resultCallback)
    {
        BackendAPIWrapper.SocialDisconnect(socialType, (success) => {
            Debug.LogFormat("[SSLog] BackendManager.SocialDisconnect:{0}", success);
            if (success)
            {
                if (socialType == SocialServiceType.Google || socialType == SocialServiceType.GameCenter)
                {
                    GlobalAppData.instance.playerProfile.isSocialAccount = false;
                    Debug.Log("[SSLog] Set IsSocial false");
                }
            }
            resultCallback(success);
        });
    }
    #region Currency
    public void AddCurrency(CurrencyType eType, int amount, Action<bool, CurrencyType, int> callback = null)
    {
        // Maps the currency enum to the short code sent to cloud code; a value without a case,
        // such as Nothing, keeps the default "sc". For example, Medals with amount 50 sends
        // currencyType "medals" and amount "50". The optional callback gets the requested type and
        // amount on success, and Nothing with 0 on failure.
        string currencyType = "sc";
        switch(eType)
        {
            case CurrencyType.SoftCurrency:
                currencyType = "sc";
                break;
            case CurrencyType.HardCurrency:
                currencyType = "hc";
                break;
            case CurrencyType.XP:
                currencyType = "xp";
                break;
            case CurrencyType.Medals:
                currencyType = "medals";
                break;
        }

        Dictionary<string, string> param = new Dictionary<string, string>
        {
            { "currencyType", currencyType },
            { "amount", amount.ToString() }
        };
        CallCloudCode("CC_UpdateCurrency", param, result =>
        {
            Debug.Log("Success adding currency : " + eType.ToString() + " : " + amount.ToString());
            if (callback != null)
                callback(true, eType, amount);
        },
        (error, errorCode) =>
        {
            Debug.LogWarning("ERROR adding currency : " + eType.ToString() + " : " + amount.ToString());
            if (callback != null)
                callback(false, CurrencyType.Nothing, 0);
        });
    }
    #endregion

    #region Service Status
    /// <summary>
    /// Deserializes the raw cloud code reply into ServiceStatus. A null result and a failed request
    /// both produce null, which EvaluateServiceStatus treats as not in maintenance.
    /// </summary>
    private void CheckServiceStatus(Action<ServiceStatus> callback)
    {
        this.CallCloudCode("CC_GetServiceStatus", null, (result) =>
        {
            ServiceStatus status = null;
            if (result != null)
            {
                status = JsonWrapper.DeserializeObject<ServiceStatus>(result.rawResult);
            }
            callback(status);
        },
        (error, errorCode) =>
        {
            callback(null);
        });
    }

    /// <summary>
    /// Polls the service status indefinitely: first after delaySec, then every 30 seconds
    /// regardless of delaySec. A check is sent only while UIManager.instance exists, because the
    /// reply may open a popup. Maintenance takes precedence over an update, and since both flags
    /// persist, the matching popup is requested again on every later check while the flag holds.
    /// </summary>
    IEnumerator RunServiceChecker(float delaySec)
    {
        yield return new WaitForSeconds(delaySec);
        while (true)
        {
            var uiManager = UIManager.instance;
            // Unity's object truth test also treats a destroyed UIManager as absent.
            if (uiManager)
            {
                this.CheckServiceStatus(status =>
                {
                    EvaluateServiceStatus(status);
                    if (IsRunningMaintenance)
                    {
                        AlmeliaUtility.OpenMaintenancePopup();
                    }
                    else if (IsUpdateAvailable)
                    {
                        AlmeliaUtility.OpenUpdatePopup();
                    }
                });
            };
            yield return new WaitForSeconds(30.0f);
        }
    }
    #endregion Service Status

    #region Cloud Code
    /// <summary>
    /// Single entry point for cloud code; it wraps the script name and parameters into a
    /// CloudCodeRequest. param may be null, as several callers pass. errorCallback defaults to
    /// null, and callers that omit it get no failure notice from this class.
    /// </summary>
    public void CallCloudCode(string scriptName, Dictionary<string, string> param, Action<CloudCodeResult> callback, Action<string, BackendErrorCode> errorCallback = null)
    {
        var request = new CloudCodeRequest()
        {
            scriptName = scriptName,
            param = param
        };

        BackendAPIWrapper.CallCloudCode(request, callback, errorCallback);
    }
    #endregion Cloud Code

    #region LuckyBox
    /// <summary>
    /// Sends the match type, gauge and arena level to collect a lucky box. callback receives the
    /// server's resultData, or null when the request fails, so null is the only failure signal.
    /// </summary>
    public void CollectLuckyBox(MatchType eMatchType, int lbGauge, int arenaLevel, Action<CollectLuckyBoxResultData> callback)
    {
        var request = new CollectLuckyBoxRequest()
        {
            eMatchType = eMatchType,
            lbGauge = lbGauge,
            arenaLevel = arenaLevel,
        };

        BackendAPIWrapper.CollectLuckyBox(request, (result) =>
            {
                callback(result.resultData);
            },
            (error) =>
            {
                LogUtil.Error(error);
                callback(null);
            }
        );
    }

    /// <summary>
    /// Time of the last OpenLuckyBox attempt, in seconds since startup. Because it starts at 0, an
    /// attempt within the first second after launch is also rejected, for example at 0.5 seconds
    /// elapsed.
    /// </summary>
    float lastLuckyBoxOpenTime = 0;

    /// <summary>
    /// Rejects opens that come less than one second after the previous attempt, reporting them
    /// through ReportAbusing and callback(null) without contacting the server. The timestamp is
    /// updated before the check, so rejected attempts also restart the window: taps at 10.0, 10.6
    /// and 11.4 seconds open the box only once, because each gap is under one second. Accepted
    /// requests send the costs, the slot and the corrected local time, and callback gets
    /// resultData, or null on failure.
    /// </summary>
    public void OpenLuckyBox(LuckyBox.SlotType slotType, string idBox, int costSC, int costHC, Action<OpenLuckyBoxResultData> callback, int unlockedLBSlot = -1)
    {
        var currentTime = Time.realtimeSinceStartup;
        var elapsedTime = currentTime - lastLuckyBoxOpenTime;

        // Do nothing if LuckyBox is opened in a second.
        lastLuckyBoxOpenTime = Time.realtimeSinceStartup;
        if (elapsedTime < 1.0f)
        {
            // callback runs before the abuse report is sent, so callers see null exactly as they
            // would for a failed request.
            callback(null);
            this.ReportAbusing("OpenLuckyBox");
            return;
        }

        //push the chest to backend. Server open the chest and return results.
        var request = new OpenLuckyBoxRequest()
        {
            slotType = slotType,
            idBox = idBox,
            costSC = costSC,
            costHC = costHC,
            localDateTime = JavaScriptDateConverter.Convert(GlobalAppData.instance.GetCorrectedLocalTime()),
            openedLBSlot = unlockedLBSlot
        };

        BackendAPIWrapper.OpenLuckyBox(request, (result) =>
            {
                callback(result.resultData);
            },
            (error) =>
            {
                LogUtil.Error(error);
                callback(null);
            }
        );
    }

    /// <summary>
    /// The request carries the client's clock as corrected by GlobalAppData and converted by
    /// JavaScriptDateConverter. callback gets resultData, or null on failure.
    /// </summary>
    public void GetLuckyBoxStatus(Action<LuckyBox.LuckyBoxStatus> callback)
    {
        var request = new GetLuckyBoxStatusRequest()
        {
            localDateTime = JavaScriptDateConverter.Convert(GlobalAppData.instance.GetCorrectedLocalTime())
        };

        BackendAPIWrapper.GetLuckyBoxStatus(request, (result) =>
            {
                callback(result.resultData);
            },
            (error) =>
            {
                LogUtil.Error(error);
                callback(null);
            }
        );
    }
    #endregion

    #region MatchResult
    /// <summary>
    /// Posts the match outcome, with the result and match type cast to their integer values plus
    /// the corrected local time. callback receives the whole result object, or null when the
    /// request fails.
    /// </summary>
    public void PostMatchResult(MatchResultType matchResult, int enemyTrophies, int destroyedTowers, MatchType eType, string npcId, Action<PostMatchResultResult> callback)
    {
        var request = new PostMatchResultRequest()
        {
            win = ((int)matchResult),
            enemyTrophies = enemyTrophies,
            destroyedTowers = destroyedTowers,
            matchType = (int)eType,
            npcId = npcId,
            localDateTime = JavaScriptDateConverter.Convert(GlobalAppData.instance.GetCorrectedLocalTime()),
        };

        BackendAPIWrapper.PostMatchResult(request, (result) =>
            {
                callback(result);
            },
            (error) =>
            {
                LogUtil.Error(error);
                callback(null);
            }
        );
    }

    /// <summary>
    /// Same pattern for challenge matches, sending only the result and the challenge instance ID.
    /// Errors are logged through Debug.LogError rather than LogUtil.
    /// </summary>
    public void PostChallengeMatchResult(MatchResultType matchResult, string challengeInstanceID, Action<PostChallengeMatchResultResult> callback)
    {
        var request = new PostChallengeMatchResultRequest()
        {
            win = (int)matchResult,
            challengeInstanceID = challengeInstanceID
        };

        BackendAPIWrapper.PostChallengeMatchResult(request, (result) =>
            {
                callback(result);
            },
            (error) =>
            {
                Debug.LogError(error);
                callback(null);
            }
        );
    }
    #endregion

    #region Leaderboard
    /// <summary>
    /// callback is invoked with no arguments on success and on failure alike, so callers cannot
    /// tell whether the score was stored.
    /// </summary>
    public void PostLeaderboardScore(int trophies, Action callback)
    {
        var request = new PostLeaderboardScoreRequest()
        {
            trophies = trophies,
        };

        BackendAPIWrapper.PostLeaderboardScore(request, (result) =>
            {
                callback();
            },
            (error) =>
            {
                LogUtil.Error(error);
                callback();
            }
        );
    }

    /// <summary>
    /// Fills ladderInfo.prizes from the season config whose seasonType matches, reading its rewards
    /// string as "rank:rewardId" entries separated by '|'. Each tier spans from the previous tier's
    /// rank to its own rank minus one. For example, "1:a|3:b|10:c" yields a with maxPos 0 and
    /// minPos 0, b with maxPos 1 and minPos 2, and c with maxPos 3 and minPos 9. Without a matching
    /// config, the prize list stays empty while the localized name is still set.
    /// </summary>
    void CreateLadderPrizeInfo(LadderInfo ladderInfo, string seasonType)
    {
        ladderInfo.name = StringUtility.GetLocalizedString("leaderboard_header");
        ladderInfo.prizes = new List<LadderPrizeInfo>();

        // find season config for this season type
        var seasonConfig = GlobalAppData.instance.seasonConfig.Find(x => x.seasonType == seasonType);
        var rewardDictionary = GlobalAppData.instance.rewardDictionary;
        if (seasonConfig != null)
        {
            // item ids
            string rewardString = seasonConfig.rewards;

            // parse rewards string
            string[] rewards = rewardString.Split('|');

            int processedRewards = 0;
            int nextMinPosition = 0;
            const int maxPrizes = 5;
            foreach (string prize in rewards)
            {
                // At most five entries are processed, and an entry whose reward config fails still
                // uses up one of the five.
                if (processedRewards >= maxPrizes)
                    break;

                LadderPrizeInfo prizeInfo = new LadderPrizeInfo();
                // Each entry must have the form rank:rewardId, because index 1 of the split is
                // read without a check.
                string[] rewardSplit = prize.Split(':');
                
                // position + 1 as previous ones get counted for highest position reward
                int highestRankReward = Convert.ToInt32(rewardSplit[0]);

                string rewardId = rewardSplit[1];

                // get reward from global app data
                rewardData rewardFromConfig = rewardDictionary.GetValueOrNull(rewardId);
                
                rewardData copyMain = new rewardData();
                rewardData copySecond = new rewardData();
                // A "multiple" reward stores two reward IDs in its itemID, separated by ':'. The
                // first supplies the tier's icon, name and amount; the second supplies only
                // secondRewardAmount.
                if ( rewardFromConfig.type.Equals("multiple") ) {  //"8:card_fl_2:card_fu_2"
                    var twoRewardsById = rewardFromConfig.itemID.Split(':');
                    rewardData rewardFromConfigMain = rewardDictionary.GetValueOrNull(twoRewardsById[0]);
                    rewardData rewardFromConfigSecond = rewardDictionary.GetValueOrNull(twoRewardsById[1]);
                    copyMain = rewardFromConfigMain.GenerateCopy();
                    copySecond = rewardFromConfigSecond.GenerateCopy();
                }
                else {
                    copyMain = rewardFromConfig.GenerateCopy();
                }
                
                // A null copy skips the tier without moving nextMinPosition, so the next tier
                // starts where the skipped one would have. With b failing in "1:a|3:b|10:c", tier
                // c gets maxPos 1 and minPos 9.
                if (copyMain != null)
                { 
                    // special care for developer chest
                    if (copyMain.useArenaLevel)
                    {
                        // The current arena level is appended to itemID as text, so at arena level
                        // 4 the item ID gains a trailing "4". The change is made on the object
                        // returned by GenerateCopy.
                        copyMain.itemID += GlobalAppData.instance.getArenaLevel();
                    }

                    // put values into prizeinfo
                    prizeInfo.maxPos = nextMinPosition;
                    prizeInfo.minPos = highestRankReward - 1;
                    nextMinPosition = highestRankReward;

                    // get reward name
                    bool useWithDescription = true;
                    // getIconAndNameForReward is asked for the version with description, and the
                    // tier amount comes from the main reward.
                    prizeInfo.rewardConfig = GlobalAppData.instance.getIconAndNameForReward(copyMain, useWithDescription);
                    prizeInfo.amount = copyMain.amount;
                    if ( copySecond != null )  //if exist multiple reward
                    {
                        prizeInfo.secondRewardAmount = copySecond.amount;
                    }

                    ladderInfo.prizes.Add(prizeInfo);
                }
                else
                {
                    Debug.LogErrorFormat("[SSLog] reward config error. - {0}",rewardId);
                }
                ++processedRewards;
            }
        }
    }
    
    /// <summary>
    /// Fetches season state by seasonType and deserializes the raw reply into SeasonInfo. A failed
    /// request gives callback(null), but a null success result calls nothing.
    /// </summary>
    public void GetSeasonInfo(string seasonType, Action<SeasonInfo> callback)
    {
        var param = new Dictionary<string, string>();
        param.Add("seasonType", seasonType);

        CallCloudCode("CC_GetSeasonInfo", param, result =>
        {
            if (result != null)
            {
                var season = JsonWrapper.DeserializeObject<SeasonInfo>(result.rawResult);

                callback(season);
            }
        },
        (error, errorCode) =>
        {
            callback(null);
        });
    }

    /// <summary>
    /// Fetches the trophies leaderboard, sending isSocial as "1" or "0", and builds a LadderInfo
    /// whose end state and end time come from sInfo. Null items are skipped, while an item whose
    /// fields fail to convert adds a null entry, so the list can hold nulls. callback receives null
    /// when the reply lacks a "leaderboard" key or the request fails.
    /// </summary>
    void GetTrophiesLeaderboard(SeasonInfo sInfo, bool isSocial, Action<GetLeaderboardResult> callback)
    {
        var param = new Dictionary<string, string>();
        var socialFlag = isSocial ? 1 : 0;
        param.Add("isSocial", socialFlag.ToString());

        CallCloudCode("CC_GetTrophiesLeaderboard", param, result =>
        {
            GetLeaderboardResult data = null;
            if (result != null && result.result != null && result.result.ContainsKey("leaderboard"))
            {
                var leaderboard = result.result["leaderboard"] as List<System.Object>;

                data = new GetLeaderboardResult();

                data.ladder = new LadderInfo();
                data.ladder.leaderboard = new List<LadderEntry>();

                foreach (var item in leaderboard)
                {
                    if (item != null)
                    {
                        var dic = item as IDictionary<string, object>;

                        LadderEntry data1 = new LadderEntry();
                        try
                        {
                            data1.username = dic.GetValueOrNull("UserName") as string;
                            // Convert.ToInt32 turns a missing field into 0 and rounds fractional
                            // numbers to the nearest integer, so only non-numeric values reach the
                            // catch.
                            data1.position = Convert.ToInt32(dic.GetValueOrNull("Rank"));
                            data1.trophies = Convert.ToInt32(dic.GetValueOrNull("trophies"));
                            data1.xp = Convert.ToInt32(dic.GetValueOrNull("xp"));
                            data1.playerId = dic.GetValueOrNull("playerId") as string;
                            data1.clanName = dic.GetValueOrNull("clanName") as string;
                        }
                        catch(Exception e)
                        {
                            Debug.LogErrorFormat("[SSLog] Convert error: " + e.Message);
                            data1 = null;
                        }
                        data.ladder.leaderboard.Add(data1);
                    }
                }

                // The season counts as ended when it is not running. nextTriggeringTime is parsed
                // with the current culture's date rules and throws if it cannot be parsed.
                data.ladder.bEnded = !sInfo.isRunning;
                data.ladder.endTime = System.DateTime.Parse(sInfo.nextTriggeringTime);
            }
            callback(data);
        },
        (error, errorCode) =>
        {
            callback(null);
        });
    }

	/// <summary>
	/// Chains GetSeasonInfo and GetTrophiesLeaderboard, then adds prize tiers from the "player"
	/// season config; a null at either step produces callback(null). Social and global requests
	/// take identical steps after the fetch, and isSocial only changes the request parameter.
	/// </summary>
	public void GetLeaderboard(string seasonType, bool isSocial, Action<LadderInfo> callback)
    {
        this.GetSeasonInfo(seasonType, sInfo => {
            if (sInfo != null)
            {
                GetTrophiesLeaderboard(sInfo, isSocial, leaderboardResult => {

                    if (leaderboardResult != null)
                    {
                        if (isSocial)
                        {
                            CreateLadderPrizeInfo(leaderboardResult.ladder, "player");
                            callback(leaderboardResult.ladder);
                        }
                        else
                        {
                            CreateLadderPrizeInfo(leaderboardResult.ladder, "player");
                            callback(leaderboardResult.ladder);
                        }
                    }
                    else
                    {
                        callback(null);
                    }
                });
            }
            else
            {
                callback(null);
            }
        });
    }

    /// <summary>
    /// Adds one ladder entry per NPC, sorts the whole ladder by trophies in descending order and
    /// renumbers positions from 1. For example, a player with 120 trophies and NPCs with 150 and 90
    /// end up at positions 2, 1 and 3. List.Sort is not stable, so entries with equal trophies may
    /// swap order. Every NPCId must be a key of allBotDataDictionary, or the indexer throws.
    /// </summary>
    void MergeNPCsIntoPlayerLadder(List<NPCDefinition> npcList, List<LadderEntry> leaderboard)
    {
        if (leaderboard == null)
        {
            return;
        }

        GlobalAppData db = GlobalAppData.instance;

        foreach(NPCDefinition npcDef in npcList)
        {
            var npcData = db.allBotDataDictionary[npcDef.NPCId];

            LadderEntry entry = new LadderEntry();
            entry.trophies = npcDef.Trophies;
            entry.bIsPlayer = false;
            entry.username = npcData.enemyName;
            entry.xp = db.GetXPForLevel(npcData.enemyLevel);
            leaderboard.Add(entry);
        }

        leaderboard.Sort(delegate (LadderEntry x, LadderEntry y)
        {
            return y.trophies - x.trophies;
        });

        for(int i = 0; i < leaderboard.Count; i++)
        {
            leaderboard[i].position = i + 1;
        }
    }
    #endregion Leaderboard

    #region SkinIndex
    /// <summary>
    /// Sends the card ID and new skin index as strings; callback reports only whether the request
    /// succeeded.
    /// </summary>
    public void UpdateSkinIndex( string cardID, int newIndex, Action<bool> callback )
    {
        var param = new Dictionary<string, string>();
        param.Add("cardID", cardID);
        param.Add("skinIndex", newIndex.ToString());

        CallCloudCode("CC_UpdateSkinIndex", param, 
            result => 
            {
                callback(true);
            }, 
            (error, errorCode) =>
            {
                callback(false);
            });
    }
    #endregion SkinIndex

    #region Purchased
    /// <summary>
    /// Passes the store purchase data and its signature to the backend. On success, callback gets
    /// the transaction ID and currencyConsumed from the reply; on failure it gets false, null and
    /// 0.
    /// </summary>
    public void PurchaseCurrencyBundle_Google(string bundleID, string iapData, string iapSignature, Action<bool, string, long> callback)
    {
        var request = new PurchaseCurrencyBundle_GoogleRequest()
        {
            bundleID = bundleID,
            iapData = iapData,
            iapSignature = iapSignature
        };

        BackendAPIWrapper.PurchaseCurrencyBundle_Google(request, (result) =>
            {
                callback(true, result.transactionID, result.currencyConsumed);
            },
            (error) =>
            {
                callback(false, null, 0);
            }
        );
    }

    /// <summary>
    /// iOS counterpart that sends the store receipt instead of data and signature; the callback
    /// arguments follow the Google method.
    /// </summary>
    public void PurchaseCurrencyBundle_iOS(string bundleID, string receipt, Action<bool, string, long> callback)
    {
        var request = new PurchaseCurrencyBundle_iOSRequest()
        {
            bundleID = bundleID,
            receipt = receipt
        };

        BackendAPIWrapper.PurchaseCurrencyBundle_iOS(request, (result) =>
            {
                callback(true, result.transactionID, result.currencyConsumed);
            },
            (error) =>
            {
                callback(false, null, 0);
            }
        );
    }
    #endregion Purchased

    #region StoreStatus
    /// <summary>
    /// localDate is DateTime.ToString() of the corrected local time, so its text format follows the
    /// device's current culture. A successful reply may still carry a null storeStatus, because the
    /// success flag only reflects the request.
    /// </summary>
    public void GetStoreStatus(Action<bool, StoreStatus> callback)
    {
        var now = GlobalAppData.instance.GetCorrectedLocalTime();

        var request = new GetStoreStatusRequest()
        {
            localDate = now.ToString(),
        };

        BackendAPIWrapper.GetStoreStatus(request, result =>
        {
            StoreStatus storeStatus = result.storeStatus;

            callback(true, storeStatus);
        },
        (error) =>
        {
            callback(false, null);
        });
    }

    /// <summary>
    /// Same as GetStoreStatus, adding the card ID and amount to the request; callback receives the
    /// updated StoreStatus from the reply.
    /// </summary>
    public void UpdateStoreStatus(string cardID, int amount, Action<bool, StoreStatus> callback)
    {
        var now = GlobalAppData.instance.GetCorrectedLocalTime();

        var request = new UpdateStoreStatusRequest()
        {
            localDate = now.ToString(),
            cardID = cardID,
            amount = amount
        };

        BackendAPIWrapper.UpdateStoreStatus(request, result =>
        {
            StoreStatus storeStatus = result.storeStatus;

            callback(true, storeStatus);
        },
        (error) =>
        {
            callback(false, null);
        });
    }
    #endregion StoreStatus

    #region Clan
    /// <summary>
    /// Creates a clan through the shared upsert request with commandType "cr"; EditClanInfo uses
    /// "ed" with the same fields. A non-null reply stores the new clan ID on the profile and raises
    /// OnClanCreated before callback(true). A null reply still reports true, without doing either.
    /// </summary>
    public void CreateClan(ClanData data, Action<bool> callback)
    {
        var request = new UpsertClanRequest()
        {
            clanName = data.clanName,
            clanDesc = data.clanDescription,
            emblemID = data.emblemID,
            minimumTrophies = data.minTrophies,
            isPrivate = data.isPrivate,
            commandType = "cr",
        };

        BackendAPIWrapper.UpsertClan(request, result =>
        {
            if (result != null)
            {
                GlobalAppData.instance.playerProfile.clanID = result.clanID;

                OnClanCreated(result.clanID, data.clanName, data.emblemID);
            }

            callback(true);
        },
        (error) =>
        {
            callback(false);
        });
    }

    /// <summary>
    /// Edits clan settings through the upsert request with commandType "ed"; nothing is stored
    /// locally on success.
    /// </summary>
    public void EditClanInfo(ClanData data, Action<bool> callback)
    {
        var request = new UpsertClanRequest()
        {
            clanName = data.clanName,
            clanDesc = data.clanDescription,
            emblemID = data.emblemID,
            minimumTrophies = data.minTrophies,
            isPrivate = data.isPrivate,
            commandType = "ed",
        };

        BackendAPIWrapper.UpsertClan(request, result =>
        {
            if (result != null)
            {
            }

            callback(true);
        },
        (error) =>
        {
            callback(false);
        });
    }

    /// <summary>
    /// On success, the profile's clanID, the achievement data and bClanStatusChanged are updated
    /// before callback gets S_OK, and OnClanJoined fires after callback returns. A failure passes
    /// the server's error code through unchanged.
    /// </summary>
    public void JoinClan(string clanID, Action<BackendErrorCode> callback)
    {
        var param = new Dictionary<string, string>();
        param["clanID"] = clanID;

        CallCloudCode("CC_JoinClan", param, result =>
        {
            GlobalAppData.instance.playerProfile.clanID = clanID;
            // Update achievements
            AchievementDataCollectorHandler.Instance.UpdateProfileSpecificDataForAchievements(true);

            GlobalAppData.instance.bClanStatusChanged = true;
            callback(BackendErrorCode.S_OK);

            OnClanJoined(clanID);
        },
        (error, errorCode) => 
        {
            callback(errorCode);
        });
    }

    /// <summary>
    /// Fetches clan info with an empty clanID parameter and deserializes the raw reply into
    /// ClanData. A null result or a failed request gives null.
    /// </summary>
    public void GetMyClanInfo(Action<ClanData> callback)
    {
        var param = new Dictionary<string, string>();
        param["clanID"] = string.Empty;

        CallCloudCode("CC_GetClanInfo", param, result =>
        {
            if (result != null)
            {
                var clanData = JsonWrapper.DeserializeObject<ClanData>(result.rawResult);

                callback(clanData);
            }
            else
            {
                callback(null);
            }
        },
        (error, errorCode) =>
        {
            callback(null);
        });
    }

    /// <summary>
    /// Captures the old clan ID before clearing it, so OnClanLeft reports the clan that was left.
    /// The profile's clanID, ClanData.Current and bClanStatusChanged are updated before
    /// callback(true).
    /// </summary>
    public void LeaveClan(Action<bool> callback)
    {
        CallCloudCode("CC_LeaveClan", null, result =>
        {
            var oldClanID = GlobalAppData.instance.playerProfile.clanID;

            GlobalAppData.instance.playerProfile.clanID = string.Empty;
            ClanData.Current = null;
            GlobalAppData.instance.bClanStatusChanged = true;
            callback(true);

            OnClanLeft(oldClanID);
        },
        (error, errorCode) => 
        {
            callback(false);
        });
    }

    /// <summary>
    /// Each clan entry is serialized back to JSON and deserialized into ClanData, and entries that
    /// come out null are dropped. A reply without "clanList" gives an empty list, while a failed
    /// request gives null, so callers can tell the two apart.
    /// </summary>
    public void RequestClansToJoin(Action<List<ClanData>> callback)
    {
        CallCloudCode("CC_GetClanList", null, result =>
            {
                var clanDatas = new List<ClanData>();

                if (result.result.ContainsKey("clanList"))
                {
                    var clanList = result.result["clanList"] as List<object>;
                    foreach (var item in clanList)
                    {
                        var dic = item as Dictionary<string, object>;
                        var json = JsonWrapper.SerializeObject(dic);
                        var clanData = JsonWrapper.DeserializeObject<ClanData>(json);
                        if (clanData != null)
                        {
                            clanDatas.Add(clanData);
                        }
                    }
                }

                callback(clanDatas);
            },
            (error, errorCode) => 
            {
                callback(null);
            });
    }

    /// <summary>
    /// Works like RequestClansToJoin, with the searched name sent as clanName: an empty list means
    /// no match, and null means the request failed.
    /// </summary>
    public void SearchClans(string clanName, Action<List<ClanData>> callback)
    {
        var param = new Dictionary<string, string>();
        param["clanName"] = clanName;

        CallCloudCode("CC_SearchClan", param, result =>
        {
            var clanDatas = new List<ClanData>();

            if (result.result.ContainsKey("clanList"))
            {
                var clanList = result.result["clanList"] as List<object>;
                foreach(var item in clanList)
                {
                    var dic = item as Dictionary<string, object>;
                    var json = JsonWrapper.SerializeObject(dic);

                    var clanData = JsonWrapper.DeserializeObject<ClanData>(json);
                    if (clanData != null)
                    {
                        clanDatas.Add(clanData);
                    }
                }
            }

            callback(clanDatas);
        },
        (error, errorCode) => 
        {
            callback(null);
        });
    }
    
    /// <summary>
    /// Invites one player by ID; callback reports only whether the request succeeded.
    /// </summary>
    public void InviteToClan(string playerID, Action<bool> callback)
    {
        var param = new Dictionary<string, string>();
        param["playerID"] = playerID;
        
        CallCloudCode("CC_InviteToClan", param, result =>
        {
            callback(true);
        },
        (error, errorCode) => 
        {
            callback(false);
        });
    }

    /// <summary>
    /// Converts each member dictionary into a LadderEntry. callback gets null when the result is
    /// null, lacks "members" or the request fails, and an empty list when members exist but none
    /// convert.
    /// </summary>
    public void RequestClanLeaderboard(string clanID, Action<List<LadderEntry>> callback)
    {
        var param = new Dictionary<string, string>();
        param["clanID"] = clanID;

        CallCloudCode("CC_GetClanMembers", param, result =>
        {
            List<LadderEntry> members = null;

            if (result != null)
            {
                if (result.result.ContainsKey("members"))
                {
                    members = new List<LadderEntry>();

                    var memberList = result.result["members"] as List<object>;
                    foreach(var member in memberList)
                    {
                        var dic = member as Dictionary<string, object>;

                        var le = GameDataLoader.DictionaryToObject<LadderEntry>(dic);
                        if (le != null)
                        {
                            members.Add(le);
                        }
                    }
                }
            }
            callback(members);
        },
        (error, errorCode) => 
        {
            callback(null);
        });
    }

    /// <summary>
    /// Posts chat text to the clan with chatType "0". Text starting with '{' gets a leading space,
    /// so "{hi}" is sent as " {hi}" and never begins with the character that opens a JSON object.
    /// callback(true) runs only for a non-null result, and a null success result calls nothing.
    /// </summary>
    public void PostMessageToClan(string message, Action<bool> callback)
    {
        var param = new Dictionary<string, string>();

        if(message.StartsWith("{"))
            message = " " + message;
        param["msg"] = message;
        param["chatType"] = "0";
        
        CallCloudCode("CC_PostChatMessage", param, result =>
        {
            if (result != null)
            {
                callback(true);
            }
        },
        (error, errorCode) =>
        {
            callback(false);
        });
    }

    /// <summary>
    /// Needs the "clan" season first; without it, callback gets false and nulls. Clans are ranked
    /// 1, 2, 3 in the order the server returns them, and the prize tiers come from the "clan"
    /// season config. If the reply is null or has no "leaderboard" key, callback is not invoked at
    /// all.
    /// </summary>
    public void RequestGlobalClanLeaderboard(Action<bool, List<ClanData>, LadderInfo> callback)
    {
        // The list is created outside the callbacks and filled inside the innermost one; it is
        // handed to callback only on success.
        var leaderboard = new List<ClanData>();

        this.GetSeasonInfo("clan", sInfo => {
            if (sInfo == null)
            {
                callback(false, null, null);
                return;
            }

            CallCloudCode("CC_GetClanLeaderboard", null, result =>
            {
                if (result != null && result.result.ContainsKey("leaderboard"))
                {
                    var _leaderboard = result.result["leaderboard"] as List<object>;
                    var position = 1;
                    foreach (var item in _leaderboard)
                    {
                        var dic = item as Dictionary<string, object>;
                        var json = JsonWrapper.SerializeObject(dic);
                        ClanData clanData = JsonWrapper.DeserializeObject<ClanData>(json);
                        // Rank follows list position alone, so the server's ordering defines the
                        // ranking.
                        clanData.rank = position;

                        position++;

                        leaderboard.Add(clanData);
                    }

                    var ladderInfo = new LadderInfo();
                    CreateLadderPrizeInfo(ladderInfo, "clan");
                    ladderInfo.bEnded = !sInfo.isRunning;
                    ladderInfo.endTime = System.DateTime.Parse(sInfo.nextTriggeringTime);

                    callback(true, leaderboard, ladderInfo);
                }
            },
            (error, errorCode) => 
            {
                callback(false, null, null);
            });
        });
    }

    /// <summary>
    /// Converts each news entry with GameSparksDeserializationHelper and drops those that return
    /// null. A reply without "news" gives null, and a null success result calls nothing.
    /// </summary>
    public void RequestClanNewsItems(Action<List<NewsItem>> callback)
    {
        CallCloudCode("CC_GetClanNews", null, result =>
        {
            List<NewsItem> newsItems = null;
            if (result != null)
            {
                if (result.result.ContainsKey("news"))
                {
                    newsItems = new List<NewsItem>();
                    var newsListArray = result.result["news"] as List<object>;

                    foreach (var item in newsListArray)
                    {
                        var newsItem = GameSparksDeserializationHelper.GetNewsItemFromObject(item);
                        if (newsItem != null)
                        {
                            newsItems.Add(newsItem);
                        }
                    }
                }

                callback(newsItems);
            }
        },
        (error, errorCode) =>
        {
            callback(null);
        });
    }

    /// <summary>
    /// Forwards the listener unchanged to BackendAPIWrapper; this class keeps no list of listeners
    /// of its own.
    /// </summary>
    public void RegisterClanNewsListener(Action<NewsItem> listener)
    {
        BackendAPIWrapper.RegisterClanNewsListener(listener);
    }

    public void UnRegisterClanNewsListener(Action<NewsItem> listener)
    {
        BackendAPIWrapper.UnRegisterClanNewsListener(listener);
    }

    public void RegisterGeneralScriptMessageListener(Action<GeneralScriptMessage> listener)
    {
        BackendAPIWrapper.RegisterGeneralScriptMessageListener(listener);
    }
    
    public void UnRegisterGeneralScriptMessageListener(Action<GeneralScriptMessage> listener)
    {
        BackendAPIWrapper.UnRegisterGeneralScriptMessageListener(listener);
    }

    /// <summary>
    /// Requests a gift of itemID from clan members; callback reports only whether the request
    /// succeeded.
    /// </summary>
    public void SendClanGiftRequest(string itemID, Action<bool> callback)
    {
        var param = new Dictionary<string, string>();
        param["itemID"] = itemID;
        this.CallCloudCode("CC_PostClanGiftRequest", param, result => {
            callback(true);
        },
        (error, errorCode) => {
            callback(false);
        });
    }

    /// <summary>
    /// Donates cards to a clan member. When the reply lacks "rewardString", callback gets true,
    /// null and the default amount 1; when it is present, the amount is converted with
    /// Convert.ToInt32. A failure gives false, null and 0.
    /// </summary>
    public void SendCardToClanMember(string receiverID, string itemID, int amountToDonate, Action<bool, string, int> callback)
    {
        var param = new Dictionary<string, string>();
        param["receiverID"] = receiverID;
        param["itemID"] = itemID;
        param["amountToDonate"] = amountToDonate.ToString();
        this.CallCloudCode("CC_SendClanGiftV2", param, result => {
            var rewardString = (string)null;
            var rewardAmount = 1;

            if ( result != null && result.result.ContainsKey("rewardString") ) {
                rewardString = result.result["rewardString"] as string;
                rewardAmount = Convert.ToInt32(result.result["amount"]);
                Debug.Log("[SSLog] rewardString:" + rewardString);
            }

            callback(true, rewardString, rewardAmount);
        },
        (error, errorCode) => {
            callback(false, null, 0);
        });
    }

    /// <summary>
    /// No error callback is passed, so callback runs only when the kick succeeds.
    /// </summary>
    public void KickClanMember(string playerID, Action<bool> callback)
    {
        var param = new Dictionary<string, string>();
        param["playerID"] = playerID;
        this.CallCloudCode("CC_KickClanMember", param, result => {
            callback(true);
        }, null);
    }

    /// <summary>
    /// Sends the plot index, the farm type as its integer value and isChangingType as "1" or "0".
    /// Success calls back S_OK only for a non-null result; a failure passes the server's error
    /// code.
    /// </summary>
    public void UnlockClanFarm(int plotIndex, ClanFarmType farmType, bool isChangingType, Action<BackendErrorCode> callback)
    {
        var param = new Dictionary<string, string>();
        param.Add("plotIndex", plotIndex.ToString());
        param.Add("farmType", ((int)farmType).ToString());
        param.Add("isChangingType", isChangingType?"1":"0");

        this.CallCloudCode("CC_UnlockClanFarm", param, result => {

            if (result != null)
            {
                callback(BackendErrorCode.S_OK);
            }
        }, 
        (error, errorCode) => {
            callback(errorCode);
        });
    }
    
    /// <summary>
    /// Harvests a farm. A "luckyBoxData" GSData in the reply is turned into OpenLuckyBoxResultData
    /// and then into a luckyBoxInfo, using the box ID it carries. Without that data, callback still
    /// gets S_OK with a null box.
    /// </summary>
    public void HarvestClanFarm(string farmID, Action<BackendErrorCode, luckyBoxInfo> callback)
    {
        var param = new Dictionary<string, string>();
        param.Add("farmID", farmID);

        this.CallCloudCode("CC_HarvestClanFarm", param, result => {
            luckyBoxInfo luckyBoxInfo = null;
            if(result.result != null && result.result.ContainsKey("luckyBoxData"))
            {
                var lbData = result.result["luckyBoxData"] as GameSparks.Core.GSData;
                if(lbData != null)
                {
                    var respLBData = JsonWrapper.DeserializeObject<OpenLuckyBoxResultData>(lbData.JSON);
                    if (respLBData != null)
                    {
                        luckyBoxInfo = OpenLuckyBoxResultData.GetLuckyBoxInfo(respLBData, respLBData.boxID);
                    }
                }
            }
            callback(BackendErrorCode.S_OK, luckyBoxInfo);
        }, 
        (error, errorCode) => {
            callback(errorCode, null);
        });
    }

    /// <summary>
    /// Sends the rush type as its integer value; success calls back S_OK only when result.result is
    /// non-null.
    /// </summary>
    public void RushClanFarm(string farmID, ClanFarmRushType eType, Action<BackendErrorCode> callback)
    {
        var param = new Dictionary<string, string>();
        param.Add("farmID", farmID);
        param.Add("rushType", ((int)eType).ToString());

        this.CallCloudCode("CC_RushClanFarm", param, result => {
             
            if(result.result != null)
            {
                callback(BackendErrorCode.S_OK);
            }
        }, 
        (error, errorCode) => {
            callback(errorCode);
            
        });
    }

    /// <summary>
    /// Reads an optional lucky box from the reply, like HarvestClanFarm, then reports S_OK. After
    /// callback returns, the donation's soft currency amount is read from
    /// clanDonationDataDictionary and reported through SendTransactionData. donationID must be a
    /// key there, or the indexer throws.
    /// </summary>
    public void DonateClanCurrency(string donationID, Action<BackendErrorCode, luckyBoxInfo> callback)
    {
        var param = new Dictionary<string, string>();
        param.Add("donationID", donationID);

        this.CallCloudCode("CC_DonateClanCurrency", param, result => {
            
            luckyBoxInfo luckyBoxInfo = null;
            if(result.result != null)
            {
                if(result.result.ContainsKey("luckyBoxData"))
                {
                    var lbData = result.result["luckyBoxData"] as GameSparks.Core.GSData;
                    if(lbData != null)
                    {
                        var respLBData = JsonWrapper.DeserializeObject<OpenLuckyBoxResultData>(lbData.JSON);
                        if (respLBData != null)
                        {
                            luckyBoxInfo = OpenLuckyBoxResultData.GetLuckyBoxInfo(respLBData, respLBData.boxID);
                        }
                    }
                }
                callback(BackendErrorCode.S_OK, luckyBoxInfo);

                var sc_amount = GlobalAppData.instance.clanDonationDataDictionary[donationID].donateSCAmount;
                SendTransactionData("sc",sc_amount, donationID);

            }
        }, 
        (error, errorCode) => {
            callback(errorCode, null);
        });
    }

    /// <summary>
    /// Deserializes "storeData" into ClanStoreData and calls Initialize on it. The callback flag is
    /// true whenever the request succeeded, even when the store data is missing and null is passed.
    /// </summary>
    public void RequestClanStoreData(Action<bool, ClanStoreData> callback)
    {
        this.CallCloudCode("CC_GetClanStoreData", null, result => {

            ClanStoreData clanStoreData = null;
            if(result.result != null && result.result.ContainsKey("storeData"))
            {
                var storeData = result.result["storeData"] as GameSparks.Core.GSData;
                if(storeData != null)
                {
                    clanStoreData = JsonWrapper.DeserializeObject<ClanStoreData>(storeData.JSON);

                    if (clanStoreData != null)
                    {
                        clanStoreData.Initialize();
                    }
                }
            } 
            callback(true, clanStoreData);
        }, 
        (error, errorCode) => {
            callback(false, null);
        });
    }

    /// <summary>
    /// Builds a transaction for a clan store purchase from optional reply fields: cost, new
    /// balance, store data (initialized as in RequestClanStoreData), lucky box and updated card
    /// collection. Any missing field keeps its default in the transaction, and itemID is set only
    /// when result.result is non-null. callback gets true with the transaction, or false and null
    /// on failure.
    /// </summary>
    public void PurchaseClanStoreItem(string storeItemID, Action<bool, ClanStoreHandler.ClanStoreTransaction> callback)
    {
        var param = new Dictionary<string, string>();
        
        param.Add("storeItemID", storeItemID);

        CallCloudCode("CC_PurchaseClanStoreItem", param, result => {
            
            ClanStoreHandler.ClanStoreTransaction transaction =  new ClanStoreHandler.ClanStoreTransaction();

            if(result.result != null)
            {
                transaction.itemID = storeItemID;
                var cost = result.result.GetValueOrNull("cost") as GameSparks.Core.GSData;
                if(cost != null)
                {
                    transaction.cost = JsonWrapper.DeserializeObject<CurrencyBalance>(cost.JSON);
                }
                
                var newBalance = result.result.GetValueOrNull("balance") as GameSparks.Core.GSData;
                if(newBalance != null)
                {
                    transaction.newBalance = JsonWrapper.DeserializeObject<CurrencyBalance>(newBalance.JSON);
                }

                var newStoreData = result.result.GetValueOrNull("storeData") as GameSparks.Core.GSData;
                if (newStoreData != null)
                {
                    transaction.newStoreData = JsonWrapper.DeserializeObject<ClanStoreData>(newStoreData.JSON);

                    if (transaction.newStoreData != null)
                    {
                        transaction.newStoreData.Initialize();
                    }
                }

                var luckyBoxInfo = result.result.GetValueOrNull("luckyBoxData") as GameSparks.Core.GSData;
                if(luckyBoxInfo != null)
                {
                    var respLBData = JsonWrapper.DeserializeObject<OpenLuckyBoxResultData>(luckyBoxInfo.JSON);
                    if (respLBData != null)
                    {
                        transaction.lbInfo = OpenLuckyBoxResultData.GetLuckyBoxInfo(respLBData, respLBData.boxID);
                    }
                }

                var updatedCardInfos = result.result.GetValueOrNull("updatedCardCollection") as GameSparks.Core.GSData;
                if (updatedCardInfos != null)
                {
                    var respCardInfos = JsonWrapper.DeserializeObject<Dictionary<string, CardCollectionInfo>>(updatedCardInfos.JSON);
                    transaction.updatedCardCollection = respCardInfos;
                }
            }
            callback(true, transaction);
        }, 
        (error, errorCode) => {
            callback(false, null);
        });
    }

    /// <summary>
    /// isPromoting is sent as "1" to promote and "0" to demote; only a non-null result calls back
    /// S_OK.
    /// </summary>
    public void PromoteClanMember(string playerID, bool isPromoting, Action<BackendErrorCode> callback)
    {
        var param = new Dictionary<string, string>();
        param.Add("playerID", playerID);
        param.Add("isPromoting", isPromoting?"1":"0");
        this.CallCloudCode("CC_PromoteClanMember", param, result => {
            
            if(result != null)
            {
                callback(BackendErrorCode.S_OK);
            }
        }, 
        (error, errorCode) => {
            callback(errorCode);
        });
    }

    /// <summary>
    /// Extracts the "barracks" value as JSON through BackendAPIWrapper.GetJsonValue and
    /// deserializes it. A successful call may still pass null barracks when the result is empty.
    /// </summary>
    public void GetClanBarracks(string clanID, Action<bool, ClanBarracks> callback)
    {
        var param = new Dictionary<string, string>();
        param["clanID"] = clanID;

        CallCloudCode("CC_GetClanBarracks", param, result => {
            
            ClanBarracks resultBarracks = null;

            if(result != null && result.result != null)
            {   
                var clanBarracksJson = BackendAPIWrapper.GetJsonValue(result.result, "barracks");
                resultBarracks = JsonWrapper.DeserializeObject<ClanBarracks>(clanBarracksJson);
            }
            callback(true, resultBarracks);
        }, 
        (error, errorCode) => {
            callback(false, null);
        });
    }

    /// <summary>
    /// Upgrades a clan card and writes the returned card info into
    /// ClanData.Current.Barracks.cardCollection, so ClanData.Current and its barracks must be
    /// loaded beforehand. rewardedClanXP is read as a string: "25" gives 25, while a missing key or
    /// a non-string value gives 0 through TryParse. Failures pass only the message to
    /// errorCallback.
    /// </summary>
    public void UpgradeClanCard(string clanID, string cardID, Action<CardCollectionInfo,int> callback, Action<string> errorCallback)
    {
        var param = new Dictionary<string, string>();
        param["clanID"] = clanID;
        param["cardID"] = cardID;

        CallCloudCode("CC_UpgradeClanCard", param, result => {
            var cardInfoJSON = BackendAPIWrapper.GetJsonValue(result.result, "cardInfo");
            var collectedInfo = JsonWrapper.DeserializeObject<CardCollectionInfo>(cardInfoJSON);
            ClanData.Current.Barracks.cardCollection[collectedInfo.uniqueID] = collectedInfo;

            var rewardedClanXPStr = result.result.GetValueOrNull("rewardedClanXP") as string;
            var rewardedClanXP = 0;

            int.TryParse(rewardedClanXPStr, out rewardedClanXP);
            callback(collectedInfo,rewardedClanXP);
        }, 
        (error, errorCode) => {
            errorCallback(error);
        });
    }

    /// <summary>
    /// Places cardID in slotIndex of the clan deck; callback reports only whether the request
    /// succeeded.
    /// </summary>
    public void UpdateClanDeck(string clanID, string cardID, int slotIndex, Action<bool> callback)
    {
        var param = new Dictionary<string, string>();
        param["clanID"] = clanID;
        param["cardID"] = cardID;
        param["slotIndex"] = slotIndex.ToString();

        CallCloudCode("CC_UpdateClanDeck", param, result => {
            
            callback(true);
        }, 
        (error, errorCode) =>{
            callback(false);
        });
    }
    #endregion Clan

    /// <summary>
    /// Deserializes the raw reply into InboxStatus; a null result or a failure gives null.
    /// </summary>
    public void GetInboxStatus(Action<InboxStatus> callback)
    {
        CallCloudCode("CC_GetInboxStatus", null, result =>
        {
            if (result != null)
            {
                var status = JsonWrapper.DeserializeObject<InboxStatus>(result.rawResult);
                callback(status);
            }
            else
            {
                callback(null);
            }
        },
        (error, errorCode) =>
        {
            callback(null);
        });
    }

    /// <summary>
    /// Converts each mail dictionary into a MailEntity and drops null conversions. The flag is true
    /// whenever the request succeeded, so true with a null list means the reply had no usable
    /// "mails" list, while false with null means the request failed.
    /// </summary>
    public void GetInbox(Action<bool, List<MailEntity>> callback)
    {
        CallCloudCode("CC_GetInbox", null, result =>
        {
            List<MailEntity> newInbox = null;

            if (result != null)
            {
                var mailsList = result.result.GetValueOrNull("mails");

                if(mailsList != null)
                {
                    var mailsArray = mailsList as List<object>;

                    if (mailsArray != null)
                    {
                        newInbox = new List<MailEntity>();

                        foreach (var mailData in mailsArray)
                        {
                            var dic = mailData as IDictionary<string, object>;
                            MailEntity mailEntity = GameDataLoader.DictionaryToObject<MailEntity>(dic);
                            if (mailEntity != null)
                            {
                                newInbox.Add(mailEntity);
                            }
                        }
                    }
                }
            }
            callback(true, newInbox);
        },
        (error, errorCode) =>
        {
            callback(false, null);
        });
    }

    /// <summary>
    /// Fire-and-forget delete: nothing is reported back and no error callback is passed.
    /// </summary>
    public void DeleteInboxItem(string mailID)
    {
        var param = new Dictionary<string, string>();
        param.Add("mailID", mailID);

        CallCloudCode("CC_DeleteInboxItem", param, result =>
        {
            if (result != null)
            {
                // no need to do anything for now
            }
        });
    }
    /// <summary>
    /// Works out the reward type locally from the reward dictionary before sending the claim; a
    /// missing reward or an unknown type leaves SoftCurrency. A reply with an "error" string calls
    /// errorCallback. Otherwise successCallback gets the type and the luckyBoxID, or an empty
    /// string when none was returned. A null result or result.result calls neither callback.
    /// </summary>
    public void ClaimInboxItem(MailEntity mailEntity, Action<RewardType, string> successCallback, Action errorCallback)
    {
        var param = new Dictionary<string, string>();
        var rewardType = RewardType.SoftCurrency;
        var rewardData = GlobalAppData.instance.rewardDictionary.GetValueOrNull(mailEntity.rewardID);
        if (rewardData != null)
        {
            switch(rewardData.type)
            {
                case "sc":
                    rewardType = RewardType.SoftCurrency;
                    break;
                case "hc":
                    rewardType = RewardType.HardCurrency;
                    break;
                case "lb":
                    rewardType = RewardType.LootBox;
                    break;
                case "plb":
                    rewardType = RewardType.PredefinedLootBox;
                    break;
                case "card":
                    rewardType = RewardType.Card;
                    break;
                case "skin":
                    rewardType = RewardType.Skin;
                    break;
            }
        }

        param.Add("mailID", mailEntity.GetID());

        CallCloudCode("CC_ClaimInboxItem", param, result =>
        {
            if (result != null && result.result != null)
            {
                var errorMsg = result.result.GetValueOrNull("error") as string;
                if(errorMsg != null)
                {
                    Debug.LogErrorFormat("[SSLog] ClaimInboxItem has failed. {0}",errorMsg);
                    errorCallback();
                }
                else
                {
                    var resultParam = string.Empty;
                    var luckyBoxId = result.result.GetValueOrNull("luckyBoxID") as string;
                    if (!string.IsNullOrEmpty(luckyBoxId))
                    {
                        Debug.LogFormat("[SSLog] ClaimInboxItem - luckyBoxID:{0}", luckyBoxId);
                        resultParam = luckyBoxId;
                    }
                    successCallback(rewardType, resultParam);
                }
            }
        },
        (error, errorCode) =>
        {
            errorCallback();
        });
    }

    #region Challange
    /// <summary>
    /// Returns the current challenge event plus the lists of free and one-time reward challenge
    /// IDs. Empty lists are replaced with null, so callers test for null rather than Count, and
    /// eventData stays null when "myChallenge" is missing. No error callback is passed.
    /// </summary>
    public void GetMyChallenge( Action<CurrentChallengeEvent, List<string>, List<string>> callback)
    {
        this.CallCloudCode("CC_GetMyChallenges", null, result =>
        {
            CurrentChallengeEvent eventData = null;
            List<string> tmpResult = new List<string>();
            List<string> tmpResult2 = new List<string>();
            if (result != null && result.result != null)
            {
                var jsonEventData = result.result.GetValueOrNull("myChallenge") as GameSparks.Core.GSData;
                if (jsonEventData != null)
                {
                    eventData = GameDataLoader.DictionaryToObject<CurrentChallengeEvent>(jsonEventData.BaseData);
                }

                var freeChallengesValue = result.result.GetValueOrNull("freeChallenges") as List<object>;
                if (freeChallengesValue != null)
                {
                    foreach (var item in freeChallengesValue) {
                        // Non-string items become null entries in the list rather than being
                        // skipped.
                        var _value = item as string;
                        tmpResult.Add( _value );
                    }
                    
                }
                if (tmpResult.Count == 0)
                {
                    tmpResult = null;
                }
                
                var oneTimeRewardChallengesValue = result.result.GetValueOrNull("oneTimeRewardChallenges") as List<object>;
                if (oneTimeRewardChallengesValue != null)
                {
                    foreach (var item in oneTimeRewardChallengesValue) {
                        var _value = item as string;
                        tmpResult2.Add( _value );
                    }
                    
                }
                if (tmpResult2.Count == 0)
                {
                    tmpResult2 = null;
                }
            }
            callback(eventData, tmpResult, tmpResult2);
        },
        null);
    }

    /// <summary>
    /// Joins by the event's uniqueID; failures log the error code and message and report false.
    /// </summary>
    public void JoinChallenge(ChallengeEventData selectedEvent, Action<bool> callback)
    {
        var param = new Dictionary<string, string>();
        param.Add("challengeUniqueID", selectedEvent.uniqueID);

        this.CallCloudCode("CC_JoinChallenge", param, result =>
        {
            callback(true);
        },
        (error, errorCode) =>{
            Debug.LogErrorFormat("[SSLog] errCode:{0}, {1}", errorCode, error);
            callback(false);
        });
    }

    /// <summary>
    /// A challenge is free only if its config marks the first entry as free and its uniqueID is in
    /// the manager's free list; a null list counts as not free. For example, firstFree true with
    /// the ID absent from the list returns false.
    /// </summary>
    public bool IsFree(ChallengeEventData challengeData)
    {
        bool fFree = false;
        if ( challengeData.firstFree ) {
            var freeChallengeList = this.MyChallengeManager.GetFreeChallengeList();
            if ( freeChallengeList != null && freeChallengeList.IndexOf(challengeData.uniqueID) != -1 ) {
                fFree = true;
            }
        }

        return fFree;
    }

    /// <summary>
    /// Same test for the one-time reward: the challenge must name a non-empty oneTimeReward and
    /// appear in the manager's one-time reward list.
    /// </summary>
    public bool CanGetOneTimeReward(ChallengeEventData challengeData)
    {
        bool fGet = false;
        if ( !string.IsNullOrEmpty(challengeData.oneTimeReward) ) {
            var oneTimeRewardChallengeList = this.MyChallengeManager.GetOneTimeRewardChallengeList();
            if ( oneTimeRewardChallengeList != null && oneTimeRewardChallengeList.IndexOf(challengeData.uniqueID) != -1 ) {
                fGet = true;
            }
        }

        return fGet;
    }    
    #endregion Challange

    #region Conditional Tutorial
    /// <summary>
    /// A null triggerArg is replaced by string.Empty, so the parameter is always present as a
    /// string. callback gets ConditionalTutorialData built from the "data" GSData, or null when it
    /// is missing; no error callback is passed.
    /// </summary>
    public void GetConditionalTutorial(string trigger, string triggerArg, Action<ConditionalTutorialData> callback)
    {
        var param = new Dictionary<string, string>();
        param.Add("trigger", trigger);
        if ( string.IsNullOrEmpty(triggerArg) ) {
            triggerArg = string.Empty;
        }
        param.Add("triggerArg", triggerArg);

        this.CallCloudCode("CC_GetConditionalTutorial", param, result =>
        {
            ConditionalTutorialData tutorialData = null;
            if (result != null)
            {
                var data = result.result.GetValueOrNull("data") as GameSparks.Core.GSData;
                if (data != null)
                {
                    var gsData = (IDictionary<string, object>)data.BaseData;
                    tutorialData = GameDataLoader.DictionaryToObject<ConditionalTutorialData>(gsData);
                }
            }
            callback(tutorialData);
        },
        null);
    }

    /// <summary>
    /// Marks a tutorial as played ("1") or not ("0"). The reply is ignored and no error callback is
    /// passed.
    /// </summary>
    public void UpdateConditionalTutorial(string tutorialID, bool played = true)

    {
        var param = new Dictionary<string, string>();
        param.Add("tutorialID", tutorialID);
        param.Add("played", played?"1":"0");

        this.CallCloudCode("CC_UpdateConditionalTutorial", param, result =>
        {
        },
        null);
    }

    /// <summary>
    /// Reads the completed tutorial IDs from response["result"] and converts each item with
    /// ToString. On failure, only an error is logged and successCallback is not called.
    /// </summary>
    public void GetAllConditionalTutorials(Action<List<string>> successCallback)
    {
        CallCloudCode("CC_GetAllCompletedConditionalTutorials", null, result =>
        {
            var completetedCondTut = result.response["result"] as List<object>;
            List<string> completedCondTutIds = new List<string>();
            completetedCondTut.ForEach(x => completedCondTutIds.Add(x.ToString()));
            successCallback(completedCondTutIds);
        },
        (msg, errorType) =>
        {
            Debug.LogError("There was an error when trying to get all conditional tutorials.");
        });
    }
    #endregion Conditional Tutorial

    #region Misc

    /// <summary>
    /// Converts remaining seconds into a hard currency cost, using parallel ascending arrays
    /// timeBorders and costBorders. Up to timeBorders[0] the cost is costBorders[0], and up to
    /// timeBorders[1] it is a flat costBorders[1]. Beyond that, the cost is interpolated linearly
    /// inside the border range that contains the time and rounded to the nearest integer. Negative
    /// input counts as 0.
    /// </summary>
    public int GetSkipHCCosts(int secondsLeft, int[] timeBorders, int[] costBorders)
    {
        if (secondsLeft < 0)
        {
            secondsLeft = 0;
        }
        if (secondsLeft <= timeBorders[0])
        {
            return costBorders[0];
        }
        else if ((secondsLeft > timeBorders[0]) && (secondsLeft <= timeBorders[1]))
        {
            return costBorders[1];
        }
        else
        {
            int index = 2;
            // index ends as one past the last border that secondsLeft exceeds, starting from 2, so
            // the interpolation uses the range from timeBorders[index - 1] to timeBorders[index].
            for (int i = index; i < timeBorders.Length; i++)
            {
                if (secondsLeft > timeBorders[i])
                {
                    index = i + 1;
                }
            }
            float costRangeMax = (float)costBorders[index];
            float costRangeMin = (float)costBorders[(index - 1)];
            float timeMax = (float)timeBorders[index];
            float timeMin = (float)timeBorders[(index - 1)];
            float costDiff = costRangeMax - costRangeMin;
            float timeDiff = timeMax - timeMin;
            float timeDiffFromMax = (float)secondsLeft - timeMin;
            // With timeBorders {60, 3600, 86400} and costBorders {1, 20, 100}, 7200 seconds keeps
            // index 2. 80 / 82800 * 3600 is about 3.48, adding 20 gives 23.48, and adding 0.5
            // before truncating gives 23.
            float extraCost = costDiff / timeDiff * timeDiffFromMax;
            float totalCostFloat = extraCost + costRangeMin;
            // Adding 0.5 and truncating rounds half up for the positive totals produced here.
            int totalCost = (int)(totalCostFloat + 0.5f);

            return totalCost;
        }
    }


    #endregion Misc

    #region MP open

    /// <summary>
    /// Reports the player's trophies to the multiplayer status script; the reply is ignored and
    /// errors are not reported.
    /// </summary>
    public void TouchMPStatus(int trophies) {
        string endpoint = "CC_TouchMPStatus";
        var param = new Dictionary<string, string>();
        param.Add("trophies", trophies.ToString());

        this.CallCloudCode(endpoint, param, result =>
        {

        },
        null);
    }
    

    /// <summary>
    /// callback gets the "exists" value converted with Convert.ToBoolean, or false when the key is
    /// absent. No error callback is passed, so a failure reports nothing from here.
    /// </summary>
    public void GetMPStatus(int trophies, Action<bool> callback) {
        string endpoint = "CC_GetMPStatus";
        var param = new Dictionary<string, string>();
        param.Add("trophies", trophies.ToString());
        
        this.CallCloudCode(endpoint, param, result => {
            var resultBool = false;

            var response = result.response;
            if (response != null && response.ContainsKey("exists")) {
                resultBool = Convert.ToBoolean(response["exists"]);
            }
            
            callback(resultBool);

        },
        null);
    }
    #endregion MP open

    #region HeartBeat
    /// <summary>
    /// callback runs only on success; the error handler is empty, so a failed heartbeat is silent.
    /// </summary>
    public void PostHeartbeat(Action callback)
    {
        PostHeartbeatRequest req = new PostHeartbeatRequest();
        BackendAPIWrapper.PostHeartbeat(req, () =>
        {
            callback();
        }, 
        error => {
        });
    }
    #endregion

    /// <summary>
    /// News items 
    /// </summary>

    public bool RequestNews(out List<NewsItem> list)
    {
        // Builds the list locally from GlobalAppData.instance.globalNewsList without a backend
        // request, localizing header and body through StringUtility. The return value is always
        // true.
        List<NewsItem> tempNewItems = new List<NewsItem>();

        foreach (var g in GlobalAppData.instance.globalNewsList)
        {
            NewsItem ni = new NewsItem();
            ni.id = g.uniqueID;
            ni.header = StringUtility.GetLocalizedString(g.header);
            ni.body = StringUtility.GetLocalizedString(g.body);
            ni.newsImageURL = g.pictureURL;
            ni.newsLinkURL = g.linkURL;
            tempNewItems.Add(ni);
        }

        list = tempNewItems;
        return true;
    }

    #region Free Chest Reward
    /// <summary>
    /// Returns locally built free chest data without contacting the server: unlock time six hours
    /// after the corrected local time, chest not ready, two chests collected today, four towers
    /// destroyed and the battle chest claimable. The callback runs synchronously when one is given.
    /// </summary>
    public void RequestFreeChestData(Action<bool, FreeChestData> callback)
    {

        FreeChestData returnData = new FreeChestData();

        DateTime correctedTime = GlobalAppData.instance.GetCorrectedLocalTime();
        returnData.unlockTime = correctedTime.AddHours(6);
        returnData.bChestReady = false;
        returnData.chestsCollectedToday = 2;
        returnData.towersDestroyed = 4;

        returnData.bCanClaimBattleChest = true;

        if (callback != null)
        {
            callback(true, returnData);
        }
    }
    #endregion  Free Chest Reward

    #region StoreBackendCall
    /// <summary>
    /// Buys one card, or all remaining copies when multiple is true; with remainingCards 3, the
    /// request asks for amount "3". A card with nothing remaining skips the request and reports
    /// true with freshly built store data. On success, the soft currency balance, the card's
    /// collection entry, the header display, the transaction report and the analytics event are all
    /// updated before callback(true).
    /// </summary>
    public void PurchaseStoreCard(StoreCardData card, bool multiple, Action<bool, StoreData> callback)
    {
        StoreData data = CreateStoreData();
        string cardId = card.id;
        // cardCount also fills cardInfo.owned, which is what PostBuyCardEvent receives, rather
        // than the server's collection entry.
        int cardCount = multiple ? card.remainingCards : 1;

        CardCollectionInfo cardInfo = new CardCollectionInfo();
        cardInfo.uniqueID = card.id;
        cardInfo.owned = cardCount;

        if (card.remainingCards <= 0)
        {
            if (callback != null)
            {
                callback(true, data);
            }
        }
        else
        {
            DateTime date = GlobalAppData.instance.GetCorrectedLocalTime();
            var cParamDic = new Dictionary<string, string>()
            {
                { "cardId", card.id },
                { "amount", cardCount.ToString() },
                { "localDate", date.ToString() }
            };
            this.CallCloudCode("CC_BuyStoreCards", cParamDic, result =>
            {
                // An ERROR_MSG reply reports false and null and leaves all local state untouched.
                if (result.response.ContainsKey(BackendManager.ERROR_MSG_CODE))
                {
                    Debug.Log("BackendManager: CC_BuyStoreCard returned error: " + result.response[BackendManager.ERROR_MSG_CODE]);

                    var errorId = (int)(double)result.response["ERROR_ID"];
                    callback(false, null);
                }
                else
                {
                    // Numbers in response are unboxed as double and then truncated, so the stored
                    // value must be a boxed double or the cast throws InvalidCastException.
                    int newBalance = (int)(double)result.response["newSCAmount"];
                    GlobalAppData.instance.playerProfile.softCurrency = (SecuredInt)newBalance;

                    var cardCollectionJSON = result.response["updatedCardCollection"] as GameSparks.Core.GSData;
                    var collectedInfo = JsonWrapper.DeserializeObject<Dictionary<string, CardCollectionInfo>>(cardCollectionJSON.JSON);
                    // The collection entry is looked up by cardId in the returned dictionary,
                    // which must contain that key.
                    GlobalAppData.instance.playerProfile.cardCollection[card.id] = collectedInfo[cardId];

                    int amount = (int)(double)result.response["scCosts"];

                    AchievementDataCollectorHandler.Instance.UpdateProfileSpecificDataForAchievements(true);

                    // The header is moved by the negative scCosts, in addition to the absolute new
                    // balance already written to the profile.
                    UIManager.instance.UpdateHeaderSC(-amount);
                    SendTransactionData("sc", amount, card.id);
                    AlmeliaDDNAManager.PostBuyCardEvent(amount, cardInfo);
                    callback(true, data);
                }
            },
            (errorMsg, errorCode) =>
            {
                Debug.Log("BackendManager: CC_BuyStoreCard returned error: " + errorMsg);
                callback(false, null);
            });
        }
    }

    /// <summary>
    /// Refreshes StoreStatus.Current from the server before building store data locally. On
    /// failure, callback gets false and null, and StoreStatus.Current keeps its old value.
    /// </summary>
    public void RequestStoreData(Action<bool, StoreData> callback)
    {
        GetStoreStatus((bool success, StoreStatus storeStatus) =>
        {
            if (success)
            {
                StoreStatus.Current = storeStatus;
                StoreData data = CreateStoreData();
                if (callback != null)
                {
                    callback(true, data);
                }
            }
            else if (callback != null)
            {
                callback(false, null);
            }
        });
    }

    /// <summary>
    /// Picks the first schedule entry, in list order, whose startDay equals today's DayOfWeek
    /// number (Sunday is 0) and whose startHour is strictly below the current hour; if none
    /// matches, it returns bundle 1. On a Wednesday at 14:20, an entry with startDay 3 and
    /// startHour 12 matches, while one with startHour 14 does not.
    /// </summary>
    public int GetStoreBundleID()
    {
        var gad = GlobalAppData.instance;
        var correctedTime = gad.GetCorrectedLocalTime();
        int weekDay = (int)(correctedTime.DayOfWeek);
        int hour = correctedTime.Hour;
        storeScheduleConfig config = gad.storeScheduleConfigData.Find(x => x.startDay == weekDay && x.startHour < hour);
        if (config != null)
        {
            return config.bundleID;
        }

        return 1;
    }

    /// <summary>
    /// Card offers must match both the bundle ID and the current arena level exactly.
    /// </summary>
    private List<cardStore> getCardStore(int bundleID)
    {
        var gad = GlobalAppData.instance;
        int currentArenaLevel = gad.getArenaLevel();

        return gad.cardStoreData.FindAll(x => x.bundleID == bundleID && x.arena == currentArenaLevel);
    }

    /// <summary>
    /// An offer is active from its start date, inclusive, until its end date, exclusive, measured
    /// against server time. It also applies only to arena levels from minArena up to maxArena,
    /// where maxArena 0 means no upper limit. At arena 5, minArena 3 with maxArena 0 qualifies,
    /// while maxArena 4 does not.
    /// </summary>
    private List<specialOfferData> getSpecialOffers()
    {
        var gad = GlobalAppData.instance;
        int currentArenaLevel = gad.getArenaLevel();
        var currentDate = gad.GetServerTime();
        return gad.specialOfferList.FindAll(x => DateTime.Compare(x.getStartDate(), currentDate) <= 0
            && DateTime.Compare(x.getEndDate(), currentDate) > 0
            && currentArenaLevel >= x.minArena && (x.maxArena == 0 || !(currentArenaLevel > x.maxArena)));
    }

    /// <summary>
    /// Builds store crate data from the lucky box config and returns null when the box or its type
    /// data is missing. The hard currency price comes from the box type and the arena level passed
    /// in.
    /// </summary>
    public StoreCrateData getCrateInfo(string boxID, int arenaLevel)
    {
        StoreCrateData crate = new StoreCrateData();
        //get hcPrice
        var luckyBoxData = LuckyBox.Helper.GetLuckyBoxData(boxID);
        if (luckyBoxData == null)
        {
            return null;
        }

        var luckyBoxTypeData = LuckyBox.Helper.GetLuckyBoxTypeData(luckyBoxData.type);
        if (luckyBoxTypeData == null)
        {
            return null;
        }

        var hcPrice = LuckyBox.Helper.GetLuckyBoxPrice(luckyBoxData.type, arenaLevel);

        crate.id = boxID;
        crate.iconId = luckyBoxTypeData.iconID;
        crate.name = luckyBoxTypeData.name;
        crate.cost = hcPrice;
        crate.currencyCode = CurrencyType.HardCurrency;
        crate.scMin = luckyBoxData.scLootMin;
        crate.scMax = luckyBoxData.scLootMax;
        crate.cardCount = luckyBoxData.cardLootAmount;
        crate.minRareCount = luckyBoxData.guaranteedRareCards;
        crate.minEpicCount = luckyBoxData.guaranteedEpicCards;
        crate.minLegendaryCount = luckyBoxData.guaranteedLegendaryCards;

        return crate;
    }

    private StoreData CreateStoreData()
    {
        // Unity's overloaded == makes a destroyed manager compare equal to null, so a call that
        // arrives after destruction returns null before touching anything else.
        if (this == null)
        {
            return null;
        }
        var gad = GlobalAppData.instance;

        StoreData storeData = new StoreData();

        int bundleID = GetStoreBundleID();
        List<cardStore> data = getCardStore(bundleID);

        int currentArenaLevel = gad.getArenaLevel();

        storeData.specialOffers = getSpecialOffers();

        // Crate IDs are the fixed prefixes plus the current arena level, and a crate whose config
        // is missing is added as a null entry. Up to arena 3 the order is 07, 06, 08; above arena
        // 3 it becomes 04, 05, 07, 06, 08, 09, after the two inserts at the front and the append
        // at the end.
        StoreCrateData crateSilver = getCrateInfo("lbi_07_" + currentArenaLevel, currentArenaLevel);
        StoreCrateData crateGold = getCrateInfo("lbi_06_" + currentArenaLevel, currentArenaLevel);
        StoreCrateData cratePlatin = getCrateInfo("lbi_08_" + currentArenaLevel, currentArenaLevel);

        storeData.crates = new List<StoreCrateData>();
        storeData.crates.Add(crateSilver);
        storeData.crates.Add(crateGold);
        storeData.crates.Add(cratePlatin);

        if (currentArenaLevel > 3)
        {
            StoreCrateData crateDiamond = getCrateInfo("lbi_09_" + currentArenaLevel, currentArenaLevel);

            StoreCrateData crateCommon = getCrateInfo("lbi_04_" + currentArenaLevel, currentArenaLevel);
            StoreCrateData crateRare = getCrateInfo("lbi_05_" + currentArenaLevel, currentArenaLevel);

            storeData.crates.Add(crateDiamond);

            storeData.crates.Insert(0, crateCommon);
            storeData.crates.Insert(1, crateRare);
        }

        storeData.cards = new List<StoreCardData>();

        // Every matching card offer becomes a soft currency store card with the config's price and
        // purchase limit.
        foreach (cardStore store in data)
        {
            StoreCardData card = new StoreCardData();
            card.id = store.unitDataID;
            card.cost = store.priceSC;
            card.currencyCode = CurrencyType.SoftCurrency;
            card.maxPurchaseAmount = store.maxPurchaseAmount;
            storeData.cards.Add(card);
        }

        // The bundle lists are new lists, so adding to or removing from them does not change
        // GlobalAppData's lists, although the bundle objects themselves are shared.
        storeData.currencyBundles = new List<currencyBundleData>();
        foreach (currencyBundleData bundle in gad.currencyBundles)
        {
            storeData.currencyBundles.Add(bundle);
        }

        storeData.softCurrencyBundles = new List<softCurrencyBundleData>();
        foreach (softCurrencyBundleData bundle in gad.softCurrencyBundles)
        {
            storeData.softCurrencyBundles.Add(bundle);
        }

        return storeData;
    }
    #endregion

    #region AchievementBackendCall
    /// <summary>
    /// Returns two fixed achievement entries synchronously, without contacting the server.
    /// </summary>
    public void RequestAchievementData(Action<List<AchievementInfo>> callback)
    {

        AchievementInfo ai = new AchievementInfo();
        ai.Name = "WINNER OF MATCHES";
        ai.IconID = "ac_01_1";
        ai.Description = "Win 10 matches";
        ai.CurrentStep = 1;

        AchievementInfo ai2 = new AchievementInfo();
        ai2.Name = "COLLECTOR";
        ai2.IconID = "ac_01_2";
        ai2.Description = "Collect 20 cards";
        ai2.CurrentStep = 2;

        List<AchievementInfo> List = new List<AchievementInfo>();
        List.Add(ai);
        List.Add(ai2);

        if (callback != null)
        {
            callback(List);
        }
    }
    #endregion 

    #region GameServerPlug
    /// <summary>
    /// Reports a purchase to cloud code. Amounts are sent as text with ToString, which follows the
    /// device's current culture. It is fire-and-forget: the reply is only logged and there is no
    /// error callback.
    /// </summary>
    public void SendTransactionData(string currencyUsed,double currencyAmount, string itemBought, float euroSpend = 0f)
    {
        var param = new Dictionary<string, string>();
        param.Add("currencyUsed", currencyUsed);
        param.Add("currencyAmount", currencyAmount.ToString());
        param.Add("itemBought", itemBought);
        param.Add("euroSpend", euroSpend.ToString());

        this.CallCloudCode("CC_SendTransactionData", param, result =>
        {
            Debug.Log("Sending Transaction Data");
        },
        null);
    }
    #endregion 

    #region General
    /// <summary>
    /// Find the NPC to play against.
    /// </summary>
    /// <param name="successCallback">Success callback.</param>
    public void FindNPCToPlayAgainst(string challengeId, Action<string, int, bool, int> successCallback)
    {
        // matchForChallenge is "1" with the challenge ID when one is given, and "0" with an empty
        // ID otherwise.
        var param = new Dictionary<string, string>();
        param.Add("matchForChallenge", string.IsNullOrEmpty(challengeId) ? "0" : "1");
        param.Add("challengeId", string.IsNullOrEmpty(challengeId) ? string.Empty : challengeId );
        
        CallCloudCode("CC_MatchWithNPC", param, result =>
        {
            // The NPC fields are parsed from their text forms, so NPCPlayed must read True or
            // False and the numbers must be whole. The handler runs only on success, since no
            // error callback is passed.
            var played = bool.Parse(result.response["NPCPlayed"].ToString());
            successCallback((string)result.response["NPCId"], int.Parse(result.response["NPCTrophies"].ToString()), played, int.Parse(result.response["NPCWinStreak"].ToString()));
        },
        null);
    }

    /// <summary>
    /// Converts every participating NPC entry; the callback runs only on success.
    /// </summary>
    public void GetNPCLeaderboard(Action<List<NPCDefinition>> successCallback)
    {
        CallCloudCode("CC_GetNPCLeaderboard", null, result =>
        {
            List<NPCDefinition> retList = new List<NPCDefinition>();
            var npcEntryList = result.response["ParticipatingNPCs"] as List<object>;

            foreach(var entry in npcEntryList)
            {
                retList.Add(GetNPCDefinitionFromObject(entry));
            }

            successCallback(retList);
        },
        null);
    }

    /// <summary>
    /// The element must be a Dictionary&lt;string, object&gt; with missionDataID, trophies and
    /// played. trophies is parsed from its text, so a value whose text is 150 parses while 150.5
    /// throws FormatException.
    /// </summary>
    private NPCDefinition GetNPCDefinitionFromObject(System.Object element)
    {
        var hashElement = element as Dictionary<string, object>;

        NPCDefinition returnDef = new NPCDefinition()
        {
            NPCId = hashElement["missionDataID"].ToString(),
            Trophies = int.Parse(hashElement["trophies"].ToString()),
            Played = bool.Parse(hashElement["played"].ToString())
        };

        return returnDef;
    }


    #endregion
    #region Clan Join withName
    /// <summary>
    /// Returns an empty list synchronously; no search request is made.
    /// </summary>
    public void SearchForClanByName(string searchTerm, Action<List<ClanData>> callback)
    {
        if (callback != null)
        {
            List<ClanData> list = new List<ClanData>();
            callback(list);
        }
    }
    /// <summary>
    /// Only logs and reports true; no request is made.
    /// </summary>
    public void RechargeBattleChestCounter(Action<bool> callback)
    {
        Debug.LogWarning("RECHARGING BATTLE CHEST COUNTER");
        if (callback != null)
            callback(true);
    }
    #endregion

    #region GetCollectedData / Saved OFfline Progress

    /// <summary>
    /// Gets a collected data dictionary which contains all informations about the player.
    /// </summary>
    /// <returns>Returns a dictionary with all collected user data. If null, client and backend data are out of sync.</returns>
    public void GetCollectedAchievementData(string playerID, Action<Dictionary<string, object>, Dictionary<string, int>> callback)
    {
        // Copies the server's achievementDataCollection into a plain dictionary and unboxes each
        // collected step as a double truncated to int, so a step of 3.0 becomes 3. An ERROR_MSG
        // reply and a failed request both call back with two nulls.
        var pParamDic = new Dictionary<string, string>() { { "playerID", playerID } };

        CallCloudCode("CC_GetCollectedAchievementDataV2", pParamDic, result =>
        {
            Dictionary<string, object> collectedData = null;
            Dictionary<string, int> collectedSteps = null;

            if (result.response.ContainsKey(BackendManager.ERROR_MSG_CODE))
            {
                Debug.LogWarning(result.response[BackendManager.ERROR_MSG_CODE]);
            }
            else
            {
                var gameSparksDict = result.response["achievementDataCollection"] as GameSparks.Core.GSData;

                collectedData = new Dictionary<string, object>();
                foreach (string key in gameSparksDict.BaseData.Keys)
                {
                    collectedData.Add(key, gameSparksDict.BaseData[key]);
                }

                var collectedStepDict = result.response["collectedSteps"] as GameSparks.Core.GSData;
                collectedSteps = new Dictionary<string, int>();
                foreach (string key in collectedStepDict.BaseData.Keys)
                {
                    double step = (double)collectedStepDict.BaseData[key];
                    collectedSteps.Add(key, (int)step);
                }
            }
            callback(collectedData, collectedSteps);
        },
        (msg, errorCode) =>
        {
            callback(null, null);
        });
    }//end GetCollectedAchievementData

    /// <summary>
    /// Both dictionaries are sent as JSON strings; callers learn only whether the request succeeded
    /// or failed.
    /// </summary>
    public void UpdateCollectedAchievementData(Dictionary<string, object> data, Dictionary<string, int> collectedSteps, Action successCallback, System.Action errorCallback)
    {
        var collectedAchievementDataJSON = JsonWrapper.SerializeObject(data);
        var collectedStepsJSON = JsonWrapper.SerializeObject(collectedSteps);

        var param = new Dictionary<string, string>();
        param.Add("achievementDataCollection", collectedAchievementDataJSON);
        param.Add("collectedSteps", collectedStepsJSON);

        CallCloudCode("CC_UpdateCollectedAchievementData", param, result =>
         {
             successCallback();
         },
        (msg, error) =>
        {
            errorCallback();
        });
    }

    /// <summary>
    /// Looks up the achievement whose trackedElement equals achievementKey and sends the step
    /// together with its reward and XP amounts. stepIndex is 1-based, so step 1 reads element 0 of
    /// the per-step arrays. Without a matching config, the error is logged and errorCallback runs
    /// with no request. An ERROR_MSG reply counts as failure, and any other reply as success.
    /// </summary>
    public void CollectAchievementStep(string achievementKey, int stepIndex, Action successCallback, System.Action errorCallback)
    {
        // Backend needs the reward for this step to GUARANTEE that it was correctly saved into DB
        var matchedAchData = GlobalAppData.instance.achievementDataList.Find(x => x.trackedElement == achievementKey );
        if ( matchedAchData == null )
        {
            int rewardCount = 0;
            bool isRewardNull = true;
            if(GlobalAppData.instance.achievementDataList != null)
            {
              isRewardNull = false;
              rewardCount = GlobalAppData.instance.achievementDataList.Count;
            }
            Debug.LogError("Unable to get data for:" + achievementKey + ". AchievementDataList-Count is null: " + isRewardNull + " and has" + rewardCount + " entries.");
            errorCallback();
        }
        else
        {
            var achStepDataJSON = JsonWrapper.SerializeObject(new Dictionary<string, object>()
            {
                {"AchievementKey", achievementKey},
                {"AchievementStep", stepIndex},
                {"RewardAmount", matchedAchData.GetReward1AmountPerStep()[stepIndex - 1]},
                {"XPAmount", matchedAchData.GetReward2AmountPerStep()[stepIndex - 1]}
            });

            var param = new Dictionary<string, string>();
            param.Add("data", achStepDataJSON);

            CallCloudCode("CC_CollectAchievementStep", param, result =>
            {
                if (result != null && result.response != null && result.response.ContainsKey(BackendManager.ERROR_MSG_CODE))
                {
                    errorCallback();
                }
                else
                {
                    successCallback();
                }
            },
            (msg, error) =>
            {
                errorCallback();
            });
        }
    }

    /// <summary>
    /// Reports campaign progress and applies whichever optional fields come back: NewHand replaces
    /// hands[0], CommanderCollection replaces the commander list with a copy of its items, and
    /// NewCommanderId is stored. successCallback runs even when none of these fields is present.
    /// </summary>
    public void UpdateCampaignProgress(string missionName, int missionProgress, System.Action successCallback, Action errorCallback)
    {
        var param = new Dictionary<string, string>();
        param.Add("missionName", missionName);
        param.Add("missionProgress", missionProgress.ToString());

        CallCloudCode("CC_UpdateCampaignProgress", param, result =>
        {
            // Overwrite Player's Hand1 with received array
            if (result.response != null && result.response.ContainsKey("NewHand"))
            {
                var newMainDeck = result.response["NewHand"] as GameSparks.Core.GSData;
                var deckData = JsonWrapper.DeserializeObject<HandData>(newMainDeck.JSON);
                GlobalAppData.instance.playerProfile.hands[0] = deckData;
            }
            
            // Update CommanderCollection from received Array
            if (result.response != null && result.response.ContainsKey("CommanderCollection"))
            {
                var updatedCommanderCollection = result.response["CommanderCollection"];
                var commanderData = new List<string>();

                var activeCommanders = updatedCommanderCollection as System.Collections.IList;
                foreach (var currCmdrId in activeCommanders)  //copy each value
                {
                    // Non-string IDs become null entries because of the as cast.
                    commanderData.Add(currCmdrId as string);
                }

                GlobalAppData.instance.playerProfile.CommanderCollection = commanderData;
            }

            // Update NewCommanderId for new change
            if (result.response != null && result.response.ContainsKey("NewCommanderId"))
            {
                var updatedNewCommanderId = result.response["NewCommanderId"] as string;
                GlobalAppData.instance.playerProfile.NewCommanderId = updatedNewCommanderId;
            }

            successCallback();
        },
        (msg, error) =>
        {
            errorCallback();
        });
    }

    /// <summary>
    /// Sends the opponent's trophies, the match type as its integer value and the NPC ID, then
    /// overwrites the local trophy count with newTrophyCount. No callback is offered and failures
    /// are not reported.
    /// </summary>
    public void PreMatchTrophyUpdate(int enemyTrophies, MatchType matchType, string npcId)
    {
        var param = new Dictionary<string, string>();
        param.Add("otherPlayerTrophies", enemyTrophies.ToString());
        param.Add("matchType", ((int)matchType).ToString());
        param.Add("npcId", npcId);

        CallCloudCode("CC_PreMatchTrophyUpdate_V2", param, result =>
        {
            int trophies = (int)(double)result.response["newTrophyCount"];
            GlobalAppData.instance.playerProfile.trophies = trophies;
        },
        null);
    }

    /// <summary>
    /// Gets player data that is not saved directly within the GlobalAppData. (e.g. which commander was selected)
    /// </summary>
    /// <returns>The collected player data dictionary.</returns>
    public void GetCollectedPlayerData(Action<Dictionary<string, object>> successCallback, Action<string> errorCallback)
    {
        // errorCallback runs only for an ERROR_MSG reply. No error handler is passed to
        // CallCloudCode, so a failed request calls neither callback from here. The player data is
        // copied key by key into a new dictionary.
        CallCloudCode("CC_GetCollectedPlayerData", null, result =>
        {
            Dictionary<string, object> dictionary = null;

            if (result.response.ContainsKey(ERROR_MSG_CODE))
            {
                errorCallback(result.response[ERROR_MSG_CODE].ToString());
                return;
            }
            else
            {
                var playerDictionary = result.response["playerDataCollection"] as GameSparks.Core.GSData;

                dictionary = new Dictionary<string, object>();
                foreach (string key in playerDictionary.BaseData.Keys)
                {
                    dictionary.Add(key, playerDictionary.BaseData[key]);
                }
            }
            successCallback(dictionary);
        });
    }

    /// <summary>
    /// Serializes the whole dictionary into one JSON parameter; a failure passes the message to
    /// errorCallback.
    /// </summary>
    public void UpdateCollectedPlayerData(Dictionary<string, object> data, Action successCallback, Action<string> errorCallback)
    {
        var playerDataJSON = JsonWrapper.SerializeObject(data);
        var param = new Dictionary<string, string>();
        param.Add("playerDataCollection", playerDataJSON);

        CallCloudCode("CC_UpdateCollectedPlayerData", param, result =>
        {
            successCallback();
        },
        (msg, error) =>
        {
            errorCallback(msg);
        });
    }
    #endregion GetCollectedData

    /// <summary>
    /// Each card ID and count in the reply becomes a level-1 entry with that many copies and is
    /// merged into the profile's collection. An existing card keeps its level and adds the copies,
    /// so level 3 with 5 owned plus 2 becomes level 3 with 7, while a new card is inserted at level
    /// 1. successCallback gets only the reward dictionary and is not called on an ERROR_MSG reply
    /// or a failure.
    /// </summary>
    public void CollectCardRewardsForMissionPoints(string missionId, int rewardPoints, Action<Dictionary<string, CardCollectionInfo>> successCallback)
    {
        var param = new Dictionary<string, string>();
        Dictionary<string, CardCollectionInfo> collectedData = null;

        param.Add("missionId", missionId);
        param.Add("points", rewardPoints.ToString());

        CallCloudCode("CC_CollectCardRewardsForMissionPoints", param, result =>
        {
            if (result.response.ContainsKey(ERROR_MSG_CODE))
            {
                Debug.LogError("GameSparks returned an error message when collecting card rewards from mission reward! GameSparks-ErrorMsg: "
                    + result.response[BackendManager.ERROR_MSG_CODE]);
            }
            else
            {
                var gameSparksDict = result.response["cards"] as GameSparks.Core.GSData;

                collectedData = new Dictionary<string, CardCollectionInfo>();
                foreach (string key in gameSparksDict.BaseData.Keys)
                {
                    collectedData.Add(key, CardCollectionInfo.CreateWithValues(key, 1, (int)(double)gameSparksDict.BaseData[key]));
                }

                // Overwrite Player's cards in player's cardCollection
                foreach (var key in collectedData.Keys)
                {
                    GlobalAppData.instance.playerProfile.cardCollection.MergeOrInsertValue(key, collectedData[key], delegate (CardCollectionInfo x, CardCollectionInfo y)
                    {
                        return CardCollectionInfo.CreateWithValues(x.uniqueID, x.level, x.owned + y.owned);
                    });
                    // Runs once per merged card, inside the loop.
                    AchievementDataCollectorHandler.Instance.UpdateProfileSpecificDataForAchievements(true);
                }
                successCallback.Invoke(collectedData);
            }
        },
        (errorMsg, errorType) =>
        {
            Debug.LogError("There was an error when collecting card rewards from mission reward! ErrorType : "
                + errorType + " with ErrorMsg: " + errorMsg);
        });
    }

    #region FriendlyBattle

    /// <summary>
    /// Requests a clan friendly battle on the selected map. A success reply returns the battle ID
    /// and the map parsed into GameMode. An ERROR_MSG reply passes the reply's battleId, which may
    /// be null, to errorCallback, while a failed request passes null.
    /// </summary>
    public void ClanRequestFriendlyBattle(string selectedMap, Action<string, GameMode> successCallback, Action<string> errorCallback)
    {
        var param = new Dictionary<string, string>();

        param.Add("selectedMap", selectedMap);

        CallCloudCode("CC_RequestClanFriendlyBattle", param, result =>
        {
            if (result.response != null && result.response.ContainsKey(ERROR_MSG_CODE))
            {
                Debug.LogError("BackendManager: There was an error when requesting a friendly battle! ErrorMsg: "
                    + result.response[BackendManager.ERROR_MSG_CODE]);

                var battleId = (string)result.response.GetValueOrNull("battleId");
                errorCallback(battleId);
            }
            else
            {
                var battleId = result.response["battleId"].ToString();
                var selectedMap2 = WarzoneEnum.ParseValue<GameMode>(result.response["selectedMap"].ToString());

                Debug.Log("BackendManager: Successfully requested a friendly battle.");
                successCallback(battleId, selectedMap2);
            }
        },
        (errorMsg, errorType) =>
        {
            Debug.LogError("BackendManager: There was an error when requesting a friendly battle! ErrorType: "
                + errorType + " ErrorMsg: " + errorMsg);
            errorCallback(null);
        });
    }

    /// <summary>
    /// Accepts a battle by ID. Success returns the battle ID and map echoed by the server, and both
    /// error cases call errorCallback with no arguments.
    /// </summary>
    public void ClanAcceptFriendlyBattle(string battleId, Action<string, GameMode> successCallback, Action errorCallback)
    {
        var param = new Dictionary<string, string>();

        param.Add("battleId", battleId);

        CallCloudCode("CC_AcceptFriendlyBattleRequest", param, result =>
        {
            if (result.response != null && result.response.ContainsKey(ERROR_MSG_CODE))
            {
                Debug.LogError("BackendManager: There was an error when requesting a friendly battle! ErrorMsg: "
                    + result.response[BackendManager.ERROR_MSG_CODE]);
                errorCallback();
            }
            else
            {
                var battleId2 = result.response["battleId"].ToString();
                var selectedMap2 = WarzoneEnum.ParseValue<GameMode>(result.response["selectedMap"].ToString());

                Debug.Log("BackendManager: Successfully accepted friendly battle.");
                successCallback(battleId2, selectedMap2);
            }
        },
        (errorMsg, errorType) =>
        {
            Debug.LogError("BackendManager: There was an error when accepting a friendly battle! ErrorType: "
                + errorType + " ErrorMsg: " + errorMsg);
            errorCallback();
        });
    }

    /// <summary>
    /// Sends battle points keyed by the local username and the enemy name, together as one JSON
    /// string. The two names must differ, or Dictionary.Add throws before anything is sent.
    /// </summary>
    public void ClanSendFriendlyBattleFinished(string battleId, MatchConfig matchConfig, MatchResult matchResult, Action<bool> successCallback, Action errorCallback)
    {
        var battlePointsPerPlayer = new Dictionary<string, int>();
        var localPlayerName = GlobalAppData.instance.playerProfile.username;
        var enemyName = matchConfig.EnemyInfo.Name;
        battlePointsPerPlayer.Add(localPlayerName, matchResult.LocalPlayerBattlePoints);
        battlePointsPerPlayer.Add(enemyName, matchResult.OtherPlayerBattlePoints);

        var param = new Dictionary<string, string>();
        param.Add("battleId", battleId);
        param.Add("battlePointsPerPlayer", JsonWrapper.SerializeObject(battlePointsPerPlayer));

        CallCloudCode("CC_FinishFriendlyBattle", param, result =>
        {
            if (result.response != null && result.response.ContainsKey(ERROR_MSG_CODE))
            {
                Debug.LogError("BackendManager: There was an error when requesting a friendly battle! ErrorMsg: "
                    + result.response[BackendManager.ERROR_MSG_CODE]);
                errorCallback();
            }
            else
            {
                Debug.Log("BackendManager: Successfully send friendly battle result.");
                successCallback(true);
            }
        },
        (errorMsg, errorType) =>
        {
            Debug.LogError("BackendManager: There was an error when send friendly battle result! ErrorType: "
                + errorType + " ErrorMsg: " + errorMsg);
            errorCallback();
        });
    }

    /// <summary>
    /// Cancels a battle request by ID. Success always reports true, and errors call errorCallback
    /// without details.
    /// </summary>
    public void ClanCancelFriendlyBattleRquest(string battleId, Action<bool> successCallback, Action errorCallback)
    {
        var param = new Dictionary<string, string>();

        param.Add("battleId", battleId);

        CallCloudCode("CC_CancelFriendlyBattle", param, result =>
        {
            if (result.response != null && result.response.ContainsKey(ERROR_MSG_CODE))
            {
                Debug.LogError("BackendManager: There was an error when cancelling a friendly battle! ErrorMsg: "
                    + result.response[BackendManager.ERROR_MSG_CODE]);
                errorCallback();
            }
            else
            {
                Debug.Log("BackendManager: Successfully cancelled friendly battle result.");
                successCallback(true);
            }
        },
        (errorMsg, errorType) =>
        {
            Debug.LogError("BackendManager: There was an error when cancelling a friendly battle! ErrorType: "
                + errorType + " ErrorMsg: " + errorMsg);
            errorCallback();
        });
    }
    #endregion FriendlyBattle


    #region PLAYER_PROFILES

    /// <summary>
    /// Looks up a profile by name, sending the search method as its integer value. A null response
    /// reports "UNKNOWN ERROR", and an ERROR_MSG reply reports the server's text. On success the
    /// profile JSON is deserialized, and clan info defaults to an empty name, emblem 0 and Member
    /// when the reply carries no clan data. Any exception while reading is logged and reported as
    /// "UNKNOWN ERROR".
    /// </summary>
    public void GetPlayerData(string lookupName, PlayerSearchType searchMethod, Action<ProfileData, ClanInfo, bool> successCallback, Action<string> errorCallback)
    {
        var param = new Dictionary<string, string>();
        int searchAsInt = (int)searchMethod;

        param.Add("lookupName", lookupName);
        param.Add("searchMethod", searchAsInt.ToString());

        CallCloudCode("CC_GetPlayerProfile", param, result =>
        {
            if (result.response == null || result.response.ContainsKey(ERROR_MSG_CODE))
            {
                var errorMsg = "UNKNOWN ERROR";
                if (result.response != null)
                {
                    errorMsg = result.response[ERROR_MSG_CODE].ToString();
                }
                errorCallback(errorMsg);
                return;
            }

            try
            {
                var profileJson = result.response["profile"].ToString();
                var profile = JsonWrapper.DeserializeObject<ProfileData>(profileJson);
                // isLocalProfile must be a boxed bool; otherwise the cast throws and the catch
                // reports the error.
                var isLocalProfile = (bool)result.response["isLocalProfile"];

                var clanDictionary = (GameSparks.Core.GSData)result.response["clanInfo"];
                var clanInfo = new ClanInfo()
                {
                    ClanName = String.Empty,
                    ClanEmblemId = 0,
                    MemberRank = ClanRoleType.Member
                };
                if (clanDictionary != null)
                {
                    clanInfo = GameDataLoader.DictionaryToObject<ClanInfo>(clanDictionary.BaseData);
                }

                Debug.Log("BackendManager: Successfully got player profile with username.");
                successCallback(profile, clanInfo, isLocalProfile);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                errorCallback("UNKNOWN ERROR");
            }

        },
        (errorMsg, errorType) =>
        {
            errorCallback(errorMsg);
        });
    }
    #endregion PLAYER_PROFILES

    #region CARDS_RELATED

    /// <summary>
    /// Captures the XP before the request so the gain can be computed from the new total: 400
    /// before and a newXPAmount of 460 reports 60. The returned card entry, XP and soft currency
    /// overwrite the profile before successCallback, and OnCollectCardUpgrade fires after it.
    /// </summary>
    public void UpgradeCard(CardCollectionInfo cardToUpgrade, Action<CardCollectionInfo, int> successCallback, Action<string> errorCallback)
    {
        var param = new Dictionary<string, string>();
        param.Add("cardId", cardToUpgrade.uniqueID);
        int oldXP = GlobalAppData.instance.playerProfile.xp;

        CallCloudCode("CC_UpgradeCardSimple", param, result =>
        {
            var errorValue = result.response.GetValueOrNull(ERROR_MSG_CODE);
            if (errorValue != null)
            {
                Debug.LogError("There was an error when upgrading card with id: " + cardToUpgrade.uniqueID + ". ErrorMsg:" + errorValue.ToString());
                errorCallback(errorValue.ToString());
            }
            else
            {
                var cardCollectionJSON = result.response["updatedCardCollectionEntry"] as GameSparks.Core.GSData;
                var collectedInfo = JsonWrapper.DeserializeObject<CardCollectionInfo>(cardCollectionJSON.JSON);
                GlobalAppData.instance.playerProfile.cardCollection[collectedInfo.uniqueID] = collectedInfo;
                
                int newXPAmount = (int)(double)result.response["newXPAmount"];
                GlobalAppData.instance.playerProfile.xp = newXPAmount;

                int newSoftCurrencyAmount = (int)(double)result.response["newSCAmount"];
                GlobalAppData.instance.playerProfile.softCurrency = (SecuredInt)newSoftCurrencyAmount;

                var amountExpWon = newXPAmount - oldXP;
                successCallback(collectedInfo, amountExpWon);
                OnCollectCardUpgrade(collectedInfo.uniqueID, amountExpWon, collectedInfo.level);
            }
        },
        (errorMsg, errorType) =>
        {
            errorCallback(errorMsg);
        });
    }
    #endregion

    #region SPECIAL_OFFER

    /// <summary>
    /// Replaces GlobalAppData's list of bought special offers with the IDs from the reply, each
    /// converted to a string.
    /// </summary>
    public void GetAlreadyBoughtSpecialOffers(Action successCallback, Action errorCallback)
    {
        CallCloudCode("CC_GetBoughtSpecialOffers", null, result =>
        {

            List<string> boughtSpecialOffers = new List<string>();
            foreach (var item in result.response["boughtSpecialOffers"] as List<object>)
            {
                boughtSpecialOffers.Add(item.ToString());
            }
            GlobalAppData.instance.BoughtSpecialOffers = boughtSpecialOffers;
            successCallback();
        },
        (errorMsg, errorType) =>
        {
            Debug.LogError("There was an error when receiving aleady bought special offers info from backend!");
            errorCallback();
        });
    }

    /// <summary>
    /// Buys a special offer and works out the prices paid from balance differences: 1000 soft
    /// currency before and 800 after gives a soft price of 200. A null response counts as success
    /// without any local update, and an ERROR_MSG reply calls errorCallback. The hard currency
    /// price is reported when it is above 0; otherwise the soft price is reported, even when it is
    /// 0.
    /// </summary>
    public void BuySpecialOffer(string specialOfferId, Action successCallback, Action errorCallback)
    {
        var param = new Dictionary<string, string>();
        param.Add("specialOfferId", specialOfferId);
        CallCloudCode("CC_BuySpecialOffer", param, result =>
        {
            if (result.response == null)
            {
                Debug.LogWarning("Special Offer Response was empty");
                successCallback();
                return;
            }

            if (result.response.ContainsKey(ERROR_MSG_CODE))
            {
                Debug.LogError("There was an error when purchasing special offer: " + result.response[ERROR_MSG_CODE]);
                errorCallback();
                return;
            }

            int newSCAmount = (int)(double)result.response["updatedSCAmount"];
            int newHCAmount = (int)(double)result.response["updatedHCAmount"];

            // The old balances must be read before they are overwritten below, or both prices
            // would come out as 0.
            int scPrice = (int)GlobalAppData.instance.playerProfile.softCurrency - newSCAmount;
            int hcPrice = (int)GlobalAppData.instance.playerProfile.hardCurrency - newHCAmount;


            GlobalAppData.instance.playerProfile.softCurrency = (SecuredInt)newSCAmount;
            GlobalAppData.instance.playerProfile.hardCurrency = (SecuredInt)newHCAmount;

            var newCard = GetResultAsType<CardCollectionInfo>(result.response["updatedCollectionEntry"]);
            GlobalAppData.instance.playerProfile.cardCollection[newCard.uniqueID] = newCard;

            AchievementDataCollectorHandler.Instance.UpdateProfileSpecificDataForAchievements(true);

            List<string> updatedBoughtSpecialOffers = new List<string>();
            foreach (var item in result.response["updatedBoughtSpecialOffers"] as List<object>)
            {
                updatedBoughtSpecialOffers.Add(item.ToString());
            }
            GlobalAppData.instance.BoughtSpecialOffers = updatedBoughtSpecialOffers;

            if (hcPrice > 0)
            {
                BackendManager.Instance.SendTransactionData("hc", hcPrice, specialOfferId);
            }
            else
            {
                BackendManager.Instance.SendTransactionData("sc", scPrice, specialOfferId);
            }

            // The analytics event is posted after successCallback returns.
            successCallback();
            AlmeliaDDNAManager.PostBuySpecialOffer(specialOfferId);
        },
        (errorMsg, errorType) =>
        {
            Debug.LogError("There was an error when purchasing special offer: " + errorMsg);
            errorCallback();
        });
    }

    /// <summary>
    /// Buys a real-money pack offer through the same script as BuySpecialOffer, but updates no
    /// balances locally. The transaction report uses "realMoney: " plus the ISO currency code, the
    /// localized price as the amount, and the parsed package price as euroSpend, which stays 0 if
    /// packagePrice does not parse. errorCallback runs only for an ERROR_MSG reply, since no error
    /// handler is passed.
    /// </summary>
    public void BuyPackOffer(string specialOfferID, currencyBundleData bundle, Action successCallback, Action errorCallback)
    {
        var param = new Dictionary<string, string>();
        param.Add("specialOfferId", specialOfferID);

        CallCloudCode("CC_BuySpecialOffer", param, result =>
        {
            if (result.response.ContainsKey(ERROR_MSG_CODE))
            {
                Debug.LogError("There was an error when purchasing special offer: " + result.response[ERROR_MSG_CODE]);
                errorCallback();
                return;
            }

            var price = 0f;
            float.TryParse(bundle.packagePrice, out price);
            Instance.SendTransactionData("realMoney: " + bundle.isoCurrencyCode, (double)bundle.localizedPrice, specialOfferID, price);
            AlmeliaDDNAManager.PostBuySpecialOffer(specialOfferID);
            successCallback();

        }, null);
    }

    /// <summary>
    /// Variant for offers paid with in-game currency: the soft price is reported when above 0,
    /// otherwise the hard price. When both are 0 or less, only a log message is written and neither
    /// callback runs.
    /// </summary>
    public void BuyPackOffer(string specialOfferID, int scPrice, int hcPrice, Action successCallback, Action errorCallback)
    {
        var param = new Dictionary<string, string>();
        param.Add("specialOfferId", specialOfferID);

        CallCloudCode("CC_BuySpecialOffer", param, result =>
        {
            if (result.response.ContainsKey(ERROR_MSG_CODE))
            {
                Debug.LogError("There was an error when purchasing special offer: " + result.response[ERROR_MSG_CODE]);
                errorCallback();
                return;
            }

            if (scPrice > 0)
            {
                BackendManager.Instance.SendTransactionData("SC", scPrice, specialOfferID);
                AlmeliaDDNAManager.PostBuySpecialOffer(specialOfferID);
                successCallback();
                return;
            }
            else if (hcPrice > 0)
            {
                BackendManager.Instance.SendTransactionData("HC", hcPrice, specialOfferID);
                AlmeliaDDNAManager.PostBuySpecialOffer(specialOfferID);
                successCallback();
                return;
            }

            Debug.Log("WRONG PRICE");

        }, null);
    }
    #endregion

    #region MULTIPLAYER_LUCKYBOX

    /// <summary>
    /// Collects the multiplayer lucky box.
    /// </summary>
    /// <param name="successCallback">Success callback.</param>
    /// <param name="errorCallback">Error callback.</param>
    public void CollectMultiplayerLuckyBox(int availableLuckyBoxes, int enemyWinStreakLength, Action<CollectLuckyBoxResultData> successCallback, Action<string> errorCallback)
    {
        // The reply's type decides what gets filled: "coinBox" sets BoxItem, while "lockedLB" sets
        // the unlock info and slot and stores the info in that slot of the profile's
        // luckyBoxInventory. Any other type returns an empty CollectLuckyBoxResultData through
        // successCallback.
        var param = new Dictionary<string, string>();
        param.Add("remainingLBAmount", availableLuckyBoxes.ToString());
        param.Add("enemyWinStreakLength", enemyWinStreakLength.ToString());

        CallCloudCode("CC_CollectMultiplayerLuckyBox", param, result =>
        {
            if (result.response.ContainsKey(ERROR_MSG_CODE))
            {
                Debug.LogError("BackendManager: There was an error when collecting multiplayer reward box: "
                    + result.response[BackendManager.ERROR_MSG_CODE]);
                errorCallback(result.response[BackendManager.ERROR_MSG_CODE].ToString());
            }
            else
            {
                CollectLuckyBoxResultData resultData = new CollectLuckyBoxResultData();
                var type = result.response["type"].ToString();
                if (type == "coinBox")
                {
                    resultData.BoxItem = GetResultAsType<CollectLuckyBoxResultData.Box>(result.response["reward"]);
                }
                else if (type == "lockedLB")
                {
                    resultData.LBUnlockInfo = GetResultAsType<LuckyBoxUnlockInfo>(result.response["reward"]);
                    resultData.BoxSlot = (int)(double)result.response["slot"];
                    GlobalAppData.instance.playerProfile.luckyBoxInventory[resultData.BoxSlot] = resultData.LBUnlockInfo;
                }
                successCallback(resultData);
            }
        },
        (errorMsg, errorType) =>
        {
            errorCallback(errorMsg);
        });
    }

    /// <summary>
    /// Gets the next MP Lucky box Id.
    /// </summary>
    /// <param name="successCallback">Success callback.</param>
    /// <param name="errorCallback">Error callback.</param>
    public void GetNextMultiplayerLuckyBoxId(Action<string> successCallback, Action<string> errorCallback)
    {
        // Returns the ID of the next multiplayer box from "boxId". An ERROR_MSG reply and a failed
        // request both pass text to errorCallback.
        CallCloudCode("CC_GetNextMultiplayerBoxInfo", null, result =>
        {
            if (result.response.ContainsKey(ERROR_MSG_CODE))
            {
                Debug.LogError("BackendManager: There was an error when collecting multiplayer reward box: "
                    + result.response[BackendManager.ERROR_MSG_CODE]);
                errorCallback(result.response[BackendManager.ERROR_MSG_CODE].ToString());
            }
            else
            {
                var nextBoxId = result.response["boxId"].ToString();
                successCallback(nextBoxId);
            }
        },
        (errorMsg, errorType) =>
        {
            errorCallback(errorMsg);
        });
    }

    /// <summary>
    /// Starts unlocking a specific Lucky Box inside a Lucky Box slot.
    /// </summary>
    /// <param name="boxSlot">Box slot to open.</param>
    /// <param name="successCallback">Success callback.</param>
    /// <param name="errorCallback">Error callback.</param>
    public void StartUnlockingLuckyBoxInSlot(int boxSlot, Action<LuckyBoxUnlockInfo> successCallback, Action<string> errorCallback)
    {
        // Starts unlocking the box in one slot and stores the returned box info in that slot of
        // luckyBoxInventory before calling the optional successCallback.
        var param = new Dictionary<string, string>();
        param.Add("boxSlot", boxSlot.ToString());

        CallCloudCode("CC_StartUnlockingLuckyBox", param, result =>
        {
            if (result.response.ContainsKey(ERROR_MSG_CODE))
            {
                Debug.LogError("BackendManager: There was an error when collecting multiplayer reward box: "
                    + result.response[BackendManager.ERROR_MSG_CODE]);
                errorCallback(result.response[BackendManager.ERROR_MSG_CODE].ToString());
            }
            else
            {
                var boxInfo = GetResultAsType<LuckyBoxUnlockInfo>(result.response["updatedBoxInfo"]);

                GlobalAppData.instance.playerProfile.luckyBoxInventory[boxSlot] = boxInfo;

                if (successCallback != null)
                    successCallback(boxInfo);
            }
        },
        (errorMsg, errorType) =>
        {
            errorCallback(errorMsg);
        });
    }
    #endregion MULTOPLAYER_LUCKYBOX

    #region PLAYER_PROFILE_CORE
    /// <summary>
    /// Sets one profile value by name. The value is always JSON-serialized and flagged with
    /// valueIsSerializedData "1", and both success and failure are only logged.
    /// </summary>
    public void SetPlayerProfileValue(string valueName, object newValue)
    {
        var param = new Dictionary<string, string>();
        param.Add("valueName", valueName);
        param.Add("valueIsSerializedData", "1"); //yes for custom lists which we serialize in the cloud code
        param.Add("valueContent", JsonWrapper.SerializeObject(newValue));

        CallCloudCode("CC_SetPlayerProfileValue", param, result =>
        {
            Debug.Log("Updated a profile value");
        },
        (errorCode, errorMsg) =>
        {
            Debug.LogError("There was an error updating a player profile value: " + errorMsg);
        });
    }
    #endregion PLAYER_PROFILE_CORE

    #region TUTORIAL
    /// <summary>
    /// Applies the server's post-tutorial state, replacing the highest arena used for achievements,
    /// hand 0, campaign progress, the whole card collection and both currency balances.
    /// successCallback then gets two box infos built under the fixed box IDs "plb_combined" and
    /// "lbi_05_1".
    /// </summary>
    public void SkipTutorial(Action<luckyBoxInfo, luckyBoxInfo> successCallback, Action<string> errorCallback)
    {
        CallCloudCode("CC_SkipTutorial", null, result =>
        {
            int newPlayerArena = (int)(double)result.response["updatedAchievementHighestArena"];

            AchievementDataCollectorHandler.Instance.SetValueForElement("HighestArena", newPlayerArena);

            ProfileData profile = GlobalAppData.instance.playerProfile;
            profile.hands[0] = GetResultAsType<HandData>(result.response["newMainHand"]);
            profile.campaignMissionStats = GetResultAsType<Dictionary<string, int>>(result.response["updatedCampaignProgress"]);
            profile.cardCollection = GetResultAsType<Dictionary<string, CardCollectionInfo>>(result.response["updatedCardCollection"]);
            profile.softCurrency = (SecuredInt)(int)(double)result.response["updatedSCAmount"];
            profile.hardCurrency = (SecuredInt)(int)(double)result.response["updatedHCAmount"];

            var mergedTutorialBoxes = GetResultAsType<OpenLuckyBoxResultData>(result.response["mergedTutorialBoxesContent"]);
            var platoonBox = GetResultAsType<OpenLuckyBoxResultData>(result.response["platoonBoxContent"]);

            successCallback(
                OpenLuckyBoxResultData.GetLuckyBoxInfo(mergedTutorialBoxes, "plb_combined"),
                OpenLuckyBoxResultData.GetLuckyBoxInfo(platoonBox, "lbi_05_1"));

        },
        (errorMsg, errorType) =>
        {
            Debug.LogError("BackendManager: There was an error when skipping tutorial: " + errorMsg);
            errorCallback(errorMsg);
        });
    }
    #endregion TUTORIAL

    #region REPLAY

    /// <summary>
    /// Uploads a finished match for replay, combining the save config with GameManager.Instance's
    /// current match config and last match result. A match must therefore have been played and its
    /// config must still be current. The action list, hands and collections are sent as JSON
    /// strings, slotPlayedAt is "1" for Player1 and "2" otherwise, and the outcome is only logged.
    /// </summary>
    public void SaveReplay(SaveReplayConfig config)
    {
        var param = new Dictionary<string, string>();
        param.Add("replayAsJSON", JsonWrapper.SerializeObject(config.RecordedActions));
        param.Add("enemyName", config.EnemyName);
        param.Add("enemyTrophies", config.EnemyTrophies.ToString());
        param.Add("enemyHandAsJSON", JsonWrapper.SerializeObject(config.EnemyHand));
        param.Add("enemyCardCollectionAsJSON", JsonWrapper.SerializeObject(config.EnemyCardCollection));
        param.Add("gameMode", config.Mode.ToString());
        param.Add("result", config.MatchResult.ToString());
        param.Add("enemyLevel", config.EnemyLevel.ToString());
        param.Add("playerLevel", GlobalAppData.instance.GetPlayerLevelInfo().playerLevel.ToString());
        param.Add("sceneName", GameManager.Instance.CurrentMatchConfig.MatchScene);
        param.Add("useTournamentLevels", GameManager.Instance.CurrentMatchConfig.UseTournamentSettings.ToString());
        param.Add("usedSeed", GameManager.Instance.CurrentMatchConfig.UsedSeed.ToString());
        param.Add("arenaLevel", GameManager.Instance.CurrentMatchConfig.ArenaLevel.ToString());
        param.Add("enemyClanName", GameManager.Instance.CurrentMatchConfig.EnemyInfo.ClanInfo.ClanName);
        param.Add("enemyClanEmblemId", GameManager.Instance.CurrentMatchConfig.EnemyInfo.ClanInfo.ClanEmblemId.ToString());
        param.Add("battlePoints", GameManager.Instance.LastMatchResult.SerializeBattlePoints());
        param.Add("playerTrophyChange", GameManager.Instance.LastMatchResult.AdjustedPlayerTrophies.ToString());
        param.Add("slotPlayedAt", (GameManager.Instance.LocalPlayerFaction == PlayerSlot.Player1) ? "1" : "2");
        param.Add("playerTrophiesBeforeGame", config.PlayerTrophies.ToString());
        param.Add("versionPlayedOn", GameVersion.GetGameVersionString());
        param.Add("overrideId", config.OverrideReplayId);

        ReplayInfo.MatchType eType = GameManager.Instance.CurrentMatchConfig.GetReplayMatchType();
        param.Add("matchType", eType.ToString());

        CallCloudCode("CC_SaveReplayForPlayer", param, result =>
        {
            Debug.Log("Successfully saved recorded match in backend.");
        },
        (errorMsg, errorType) =>
        {
            Debug.Log("There was an error when saving a recorded match to the backend.");
        });
    }

    /// <summary>
    /// successCallback receives null for a null response and for a missing or empty replay list, so
    /// null also means there are no replays. Each entry is converted with
    /// GetDeserializedReplayFromRawData.
    /// </summary>
    public void GetPlayersReplays(Action<List<ReplayInfo>> successCallback, Action<string> errorCallback)
    {
        CallCloudCode("CC_GetPlayersReplays", null, result =>
        {
            if (result.response == null)
            {
                successCallback(null);
                return;
            }

            var returnReplayInfos = result.response["playerReplays"] as List<object>;
            if (returnReplayInfos == null || returnReplayInfos.Count == 0)
            {
                successCallback(null);
                return;
            }

            var replayList = new List<ReplayInfo>();
            foreach (var item in returnReplayInfos)
            {
                var newItem = GetDeserializedReplayFromRawData(item);
                replayList.Add(newItem);
            }

            successCallback(replayList);
        },
        (errorMsg, errorType) =>
        {
            Debug.Log("There was an error when trying to get players replays from backend.");
            errorCallback(errorMsg);
        });
    }

    /// <summary>
    /// A null response calls errorCallback; otherwise the BaseData of the "ReplayInfo" GSData is
    /// converted the same way as list entries.
    /// </summary>
    public void GetReplayWithId(string id, Action<ReplayInfo> successCallback, Action errorCallback)
    {
        var param = new Dictionary<string, string>();
        param.Add("replayId", id);

        CallCloudCode("CC_GetReplayWithId", param, result =>
        {
            if (result.response == null)
            {
                errorCallback();
                return;
            }

            GameSparks.Core.GSData gSData = result.response["ReplayInfo"] as GameSparks.Core.GSData;
            var serializedReplayInfo = (gSData.BaseData as Dictionary<string, object>);

            var retReplayInfo = GetDeserializedReplayFromRawData(serializedReplayInfo);
            successCallback(retReplayInfo);
        },
        (errorMsg, errorType) =>
        {
            Debug.LogError("BackendManager: There was an error when trying to get a replay with the following id: " + id);
            errorCallback();
        });
    }

    /// <summary>
    /// Rebuilds a ReplayInfo from a raw dictionary. Player 1 holds the fields stored for the player
    /// who saved the replay, and player 2 holds the enemy, whose trophy change is always 0 here.
    /// Numbers are unboxed as double before truncation, versionPlayedOn becomes null when missing
    /// or empty, and any other missing key throws KeyNotFoundException.
    /// </summary>
    private ReplayInfo GetDeserializedReplayFromRawData(System.Object serializedReplayInfo)
    {
        var dictionary = serializedReplayInfo as Dictionary<string, object>;

        var serializedActions = dictionary["replayData"];

        var recordedActions = JsonWrapper.DeserializeObject<List<MatchSessionRecorder.RecordableAction>>(serializedActions.ToString());

        List<ReplayInfo.PlayerInfo> serializedPlayerInfos = new List<ReplayInfo.PlayerInfo>();

        // You are player 1 and enemy ist player 2 // Slot is which one the person sitting there played at
        var playerUserName = GlobalAppData.instance.playerProfile.username;

        var dictVersionPlayedOn = dictionary.GetValueOrNull("versionPlayedOn");
        string versionPlayedOn = null;
        if (dictVersionPlayedOn != null)
        {
            versionPlayedOn = dictVersionPlayedOn.ToString();
            if (string.IsNullOrEmpty(versionPlayedOn)) versionPlayedOn = null;
        }

        var player1 = new ReplayInfo.PlayerInfo()
        {
            Slot = PlayerSlot.Player1,
            Name = dictionary["playerName"].ToString(),
            Trophies = (int)(double)dictionary["playerTrophies"],
            PlayedHand = JsonWrapper.DeserializeObject<HandData>(dictionary["playerHand"].ToString()),
            CardInfos = JsonWrapper.DeserializeObject<Dictionary<string, CardCollectionInfo>>(dictionary["playerCardCollection"].ToString()),
            Level = (int)(double)dictionary["playerLevel"],
            ClanName = dictionary["playerClanName"].ToString(),
            ClanEmblemId = dictionary["playerClanEmblemId"].ToString(),
            TrophyChange = (int)(double)dictionary["playerTrophyChange"],
            ChallengeWins = (int)(double)dictionary["playerChallengeWins"],
            ChallengeLosses = (int)(double)dictionary["playerChallengeLosses"]
        };
        serializedPlayerInfos.Add(player1);

        var player2 = new ReplayInfo.PlayerInfo()
        {
            Slot = PlayerSlot.Player2,
            Name = dictionary["enemyName"].ToString(),
            Trophies = (int)(double)dictionary["enemyTrophies"],
            PlayedHand = JsonWrapper.DeserializeObject<HandData>(dictionary["enemyHand"].ToString()),
            CardInfos = JsonWrapper.DeserializeObject<Dictionary<string, CardCollectionInfo>>(dictionary["enemyCardCollection"].ToString()),
            Level = (int)(double)dictionary["enemyLevel"],
            ClanName = dictionary["enemyClanName"].ToString(),
            ClanEmblemId = dictionary["enemyClanEmblemId"].ToString(),
            TrophyChange = 0,
        };
        serializedPlayerInfos.Add(player2);

        var replayInfo = new ReplayInfo()
        {
            RecordedActions = recordedActions,
            PlayerInfos = serializedPlayerInfos,
            DatePlayed = TimeHelper.GetTimeFromUnixTimeStamp((double)dictionary["datePlayed"]),
            PlayedMode = WarzoneEnum.ParseValue<GameMode>(dictionary["gameMode"].ToString()),
            Result = WarzoneEnum.ParseValue<ReplayInfo.ReplayMatchResult>(dictionary["result"].ToString()),
            SceneName = dictionary["sceneName"].ToString(),
            UseTournamentLevels = bool.Parse(dictionary["useTournamentLevels"].ToString()),
            UsedSeed = (int)(double)dictionary["usedSeed"],
            ArenaLevel = (int)(double)dictionary["arenaLevel"],
            BattlePoints = DeserializationHelper.GetParsedListFromSerializedList<int>(dictionary["battlePoints"].ToString()),
            PlayedMatchType = WarzoneEnum.ParseValue<ReplayInfo.MatchType>(dictionary["matchType"].ToString()),
            PlayedChallengeId = dictionary["playerParticipatedChallengeId"].ToString(),
            ReplayId = dictionary["replayId"].ToString(),
            SlotPlayedAt = (dictionary["slotPlayedAt"].ToString() == "1") ? PlayerSlot.Player1 : PlayerSlot.Player2,
            VersionPlayedOn = versionPlayedOn
        };
        return replayInfo;
    }

    /// <summary>
    /// Shares a replay with a message; no callback of any kind is passed.
    /// </summary>
    public void ShareReplayWithClan(string replayId, string message)
    {
        var param = new Dictionary<string, string>();
        param.Add("replayId", replayId);
        param.Add("message", message);
        CallCloudCode("CC_ShareReplay", param, null);
    }

    #endregion REPLAY

    #region ABUSE

    /// <summary>
    /// Sends the reason to the CC_AbusingCounter script, for example "OpenLuckyBox" from the lucky
    /// box throttle; nothing is reported back.
    /// </summary>
    public void ReportAbusing(string reason)
    {
        var param = new Dictionary<string, string>();
        param.Add("reason", reason);
        CallCloudCode("CC_AbusingCounter", param, null);
    }

    #endregion ABUSE

    #region Reusable
    /// <summary>
    /// Round-trips a GSData value through its JSON into T. The entry must be GSData, since a null
    /// from the as cast would throw when its JSON is read.
    /// </summary>
    private T GetResultAsType<T>(System.Object resultEntry) where T : new()
    {
        var inputData = resultEntry as GameSparks.Core.GSData;
        var outputData = JsonWrapper.DeserializeObject<T>(inputData.JSON);

        return outputData;
    }
    #endregion Reusable

    #region Dev tool
    /// <summary>
    /// Forwards arbitrary parameters to the Dev_Util script and reports only whether the request
    /// succeeded.
    /// </summary>
    public void CallDevScript (Dictionary<string, string> parameters, Action<bool> callback)
    {
        CallCloudCode("Dev_Util", parameters, result =>
        {
            callback(true);
        },
        (error, errorCode) =>
        {
            callback(false);
        });
    }
    #endregion Dev tool
}
