/*
 * Declares the backend service contract: login and social linking, user data, lucky boxes, match
 * and leaderboard results, per-platform store purchases, clans, cloud code, heartbeats and
 * behaviour data. Calls are asynchronous in shape: each one returns void and hands its outcome to
 * a result callback instead. Many also take an optional error callback that defaults to null. Clan
 * news and general script messages arrive instead through registered listeners.
 */
using System;
using System.Collections.Generic;
using Stratosphere;

internal interface IBackendAPI
{
    // Game / Backend initialisation
    void Initialize();

    bool IsAvailable();

    /// <summary>
    /// Takes a key into a string-to-object dictionary and hands back a string rather than the raw
    /// object.
    /// </summary>
    string GetJsonValue(IDictionary<string, object> data, string key);
    
    void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback);

	void LoginWithGoogle(LoginWithGoogleRequest request, Action<LoginResult>resultCallback);
    /// <summary>
    /// Facebook login reuses the ConnectFacebookRequest type that ConnectFacebook takes, but only
    /// login yields a LoginResult; connecting reports just a bool.
    /// </summary>
    void LoginWithFacebook(ConnectFacebookRequest request, Action<LoginResult> resultCallback);
    void ConnectFacebook(ConnectFacebookRequest request, Action<bool> resultCallback);
    /// <summary>
    /// Takes only the social service type and reports the outcome as a bool.
    /// </summary>
    void SocialDisconnect(SocialServiceType socialType, Action<bool> resultCallback);
    
    /// <summary>
    /// From here on the error callback receives a message string; leaving it out passes null.
    /// </summary>
    void GetUserData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback,
        Action<string> errorCallback = null);

    void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback,
        Action<string> errorCallback = null);

    void CollectLuckyBox(CollectLuckyBoxRequest request, Action<CollectLuckyBoxResult> resultCallback,
        Action<string> errorCallback = null);

    void OpenLuckyBox(OpenLuckyBoxRequest request, Action<OpenLuckyBoxResult> resultCallback,
        Action<string> errorCallback = null);

    void GetLuckyBoxStatus(GetLuckyBoxStatusRequest request, Action<GetLuckyBoxStatusResult> resultCallback,
        Action<string> errorCallback = null);

    void PostMatchResult(PostMatchResultRequest request, Action<PostMatchResultResult> resultCallback,
        Action<string> errorCallback = null);

    void PostChallengeMatchResult(PostChallengeMatchResultRequest request, Action<PostChallengeMatchResultResult> resultCallback,
        Action<string> errorCallback = null);

    void PostLeaderboardScore(PostLeaderboardScoreRequest request, Action<PostLeaderboardScoreResult> resultCallback,
        Action<string> errorCallback = null);

    /// <summary>
    /// Purchases are split per platform, with distinct Google and iOS request types but a shared
    /// PurchaseCurrencyBundleResult.
    /// </summary>
    void PurchaseCurrencyBundle_Google(PurchaseCurrencyBundle_GoogleRequest request,
        Action<PurchaseCurrencyBundleResult> resultCallback, Action<string> errorCallback = null);

    void PurchaseCurrencyBundle_iOS(PurchaseCurrencyBundle_iOSRequest request,
        Action<PurchaseCurrencyBundleResult> resultCallback, Action<string> errorCallback = null);

    void GetStoreStatus(GetStoreStatusRequest request, Action<GetStoreStatusResult> resultCallback,
        Action<string> errorCallback = null);

    void UpdateStoreStatus(UpdateStoreStatusRequest request, Action<UpdateStoreStatusResult> resultCallback,
        Action<string> errorCallback = null);

    /// <summary>
    /// Upserting a clan reports back through a CreateClanResult.
    /// </summary>
    void UpsertClan(UpsertClanRequest request, Action<CreateClanResult> resultCallback,
        Action<string> errorCallback = null);

	/// <summary>
	/// Listeners stay attached until unregistered with the same delegate instance, since removal is
	/// by delegate.
	/// </summary>
	void RegisterClanNewsListener(Action<NewsItem> listener);
	void UnRegisterClanNewsListener(Action<NewsItem> listener);

	void RegisterGeneralScriptMessageListener (Action<GeneralScriptMessage> listener);
	void UnRegisterGeneralScriptMessageListener (Action<GeneralScriptMessage> listener);
    
    /// <summary>
    /// Unlike the other error callbacks, this one also receives a BackendErrorCode alongside the
    /// message.
    /// </summary>
    void CallCloudCode(CloudCodeRequest request,Action<CloudCodeResult> resultCallback,
        Action<string, BackendErrorCode> errorCallback=null);

    /// <summary>
    /// The result callback takes no arguments, so it signals only completion.
    /// </summary>
    void PostHeartbeat(PostHeartbeatRequest request, Action resultCallback,
        Action<string> errorCallback = null);

    /// <summary>
    /// Takes no callbacks at all, so the caller learns neither result nor error.
    /// </summary>
    void SendPlayerBehaviorData(PlayerBehaviorRequest request);
}
