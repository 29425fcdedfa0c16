using Stratosphere;
using System;
using System.Collections.Generic;

/// <summary>
/// Wrapper that proxies API requests to appropriate backend API class.
/// </summary>
public class BackendAPIWrapper
{
	/// <summary>
	/// Backend API class in use.
	/// </summary>
	static IBackendAPI backendAPI = new GameSparksAPI();

	/// <summary>
	/// Initialize backend API class.
	/// </summary>
	public static void Initialize()
	{
		// The backend instance already exists from the static field initializer, so this only
		// forwards. Each call reaches the backend's own Initialize again.
		backendAPI.Initialize();
	}

	/// <summary>
	/// Check backend API class availability.
	/// </summary>
	public static bool IsAvailable()
	{
		return backendAPI.IsAvailable();
	}

	/// <summary>
	/// Returns the raw JSON text of the GSData stored under key. It returns null when data is null,
	/// when nothing usable is stored under key, or when the value is not a GSData.
	/// </summary>
	public static string GetJsonValue(IDictionary<string, object> data, string key)
	{
		if (data != null)
		{
			// The "as" cast gives null instead of throwing, so a plain string or number stored
			// under key also ends in null rather than its text. This helper depends on the
			// GameSparks GSData type directly, not on the backendAPI field.
			GameSparks.Core.GSData jsonData = data.GetValueOrNull(key) as GameSparks.Core.GSData;
			if (jsonData != null)
			{
				return jsonData.JSON;
			}
		}

		return null;
	}

	/// <summary>
	/// Login with custom ID.
	/// </summary>
	public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback)
	{
		backendAPI.LoginWithCustomID(request, resultCallback);
	}

	/// <summary>
	/// Login with Google.
	/// </summary>
	public static void LoginWithGoogle(LoginWithGoogleRequest request, Action<LoginResult> resultCallback)
	{
		backendAPI.LoginWithGoogle(request, resultCallback);
	}

	/// <summary>
	/// Connect with Facebook.
	/// </summary>
	public static void ConnectFacebook(ConnectFacebookRequest request, Action<bool> resultCallback)
	{
		backendAPI.ConnectFacebook(request, resultCallback);
	}

	/// <summary>
	/// Login with Facebook.
	/// </summary>
	public static void LoginWithFacebook(ConnectFacebookRequest request, Action<LoginResult> resultCallback)
	{
		// This uses the same ConnectFacebookRequest type as ConnectFacebook, but it reports a
		// LoginResult instead of a bool.
		backendAPI.LoginWithFacebook(request, resultCallback);
	}

	/// <summary>
	/// Disconnect from service.
	/// </summary>
	public static void SocialDisconnect(SocialServiceType socialType, Action<bool> resultCallback)
	{
		backendAPI.SocialDisconnect(socialType, resultCallback);
	}

	/// <summary>
	/// Get user data.
	/// </summary>
	public static void GetUserData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<string> errorCallback = null)
	{
		// The errorCallback defaults to null and is passed through unchanged, in this and the
		// other request methods.
		backendAPI.GetUserData(request, resultCallback, errorCallback);
	}

	/// <summary>
	/// Update user data.
	/// </summary>
	public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<string> errorCallback = null)
	{
		backendAPI.UpdateUserData(request, resultCallback, errorCallback);
	}

	/// <summary>
	/// Collect lucky box.
	/// </summary>
	public static void CollectLuckyBox(CollectLuckyBoxRequest request, Action<CollectLuckyBoxResult> resultCallback, Action<string> errorCallback = null)
	{
		backendAPI.CollectLuckyBox(request, resultCallback, errorCallback);
	}

	/// <summary>
	/// Open lucky box.
	/// </summary>
	public static void OpenLuckyBox(OpenLuckyBoxRequest request, Action<OpenLuckyBoxResult> resultCallback, Action<string> errorCallback = null)
	{
		backendAPI.OpenLuckyBox(request, resultCallback, errorCallback);
	}

	/// <summary>
	/// Get lucky box status.
	/// </summary>
	public static void GetLuckyBoxStatus(GetLuckyBoxStatusRequest request, Action<GetLuckyBoxStatusResult> resultCallback, Action<string> errorCallback = null)
	{
		backendAPI.GetLuckyBoxStatus(request, resultCallback, errorCallback);
	}

	/// <summary>
	/// Post match results.
	/// </summary>
	public static void PostMatchResult(PostMatchResultRequest request, Action<PostMatchResultResult> resultCallback, Action<string> errorCallback = null)
	{
		backendAPI.PostMatchResult(request, resultCallback, errorCallback);
	}

	/// <summary>
	/// Post challenge match results.
	/// </summary>
	public static void PostChallengeMatchResult(PostChallengeMatchResultRequest request, Action<PostChallengeMatchResultResult> resultCallback, Action<string> errorCallback = null)
	{
		backendAPI.PostChallengeMatchResult(request, resultCallback, errorCallback);
	}

	/// <summary>
	/// Post leaderboard score.
	/// </summary>
	public static void PostLeaderboardScore(PostLeaderboardScoreRequest request, Action<PostLeaderboardScoreResult> resultCallback, Action<string> errorCallback = null)
	{
		backendAPI.PostLeaderboardScore(request, resultCallback, errorCallback);
	}

	/// <summary>
	/// Purchase currency bundle - Google.
	/// </summary>
	public static void PurchaseCurrencyBundle_Google(PurchaseCurrencyBundle_GoogleRequest request, Action<PurchaseCurrencyBundleResult> resultCallback, Action<string> errorCallback = null)
	{
		backendAPI.PurchaseCurrencyBundle_Google(request, resultCallback, errorCallback);
	}

	/// <summary>
	/// Purchase currency bundle - iOS.
	/// </summary>
	public static void PurchaseCurrencyBundle_iOS(PurchaseCurrencyBundle_iOSRequest request, Action<PurchaseCurrencyBundleResult> resultCallback, Action<string> errorCallback = null)
	{
		backendAPI.PurchaseCurrencyBundle_iOS(request, resultCallback, errorCallback);
	}
	
	/// <summary>
	/// Get store status.
	/// </summary>
	public static void GetStoreStatus(GetStoreStatusRequest request, Action<GetStoreStatusResult> resultCallback, Action<string> errorCallback = null)
	{
		backendAPI.GetStoreStatus(request, resultCallback, errorCallback);
	}

	/// <summary>
	/// Update store status.
	/// </summary>
	public static void UpdateStoreStatus(UpdateStoreStatusRequest request, Action<UpdateStoreStatusResult> resultCallback, Action<string> errorCallback = null)
	{
		backendAPI.UpdateStoreStatus(request, resultCallback, errorCallback);
	}

	/// <summary>
	/// Update clan.
	/// </summary>
	public static void UpsertClan(UpsertClanRequest request, Action<CreateClanResult> resultCallback, Action<string> errorCallback = null)
	{
		// Creating and updating share this one call, and both report a CreateClanResult.
		backendAPI.UpsertClan(request, resultCallback, errorCallback);
	}

	/// <summary>
	/// Register clan news listener.
	/// </summary>
	/// <param name="listener">Listener.</param>
	public static void RegisterClanNewsListener(Action<NewsItem> listener)
	{
		// The listener is handed to the backend as given. Keep the same delegate to pass to
		// UnRegisterClanNewsListener later.
		backendAPI.RegisterClanNewsListener(listener);
	}

	/// <summary>
	/// Unregister clan news listener.
	/// </summary>
	/// <param name="listener">Listener.</param>
	public static void UnRegisterClanNewsListener(Action<NewsItem> listener)
	{
		backendAPI.UnRegisterClanNewsListener(listener);
	}

	/// <summary>
	/// Register general script message handler
	/// </summary>
	public static void RegisterGeneralScriptMessageListener(Action<GeneralScriptMessage> listener)
	{
		backendAPI.RegisterGeneralScriptMessageListener(listener);
	}

	/// <summary>
	/// Unregister general script message handler
	/// </summary>
	public static void UnRegisterGeneralScriptMessageListener(Action<GeneralScriptMessage> listener)
	{
		backendAPI.UnRegisterGeneralScriptMessageListener(listener);
	}

	/// <summary>
	/// Call cloud code.
	/// </summary>
	/// <param name="request">Request.</param>
	/// <param name="resultCallback">Response callback.</param>
	public static void CallCloudCode(CloudCodeRequest request, Action<CloudCodeResult> resultCallback, Action<string, BackendErrorCode> errorCallback = null)
	{
		// This is the only error callback that also carries a BackendErrorCode alongside the
		// message.
		backendAPI.CallCloudCode(request, resultCallback, errorCallback);
	}

	/// <summary>
	/// Post heartbeat.
	/// </summary>
	public static void PostHeartbeat(PostHeartbeatRequest request, Action resultCallback, Action<string> errorCallback = null)
	{
		// The success callback takes no arguments; a heartbeat returns no data to the caller.
		backendAPI.PostHeartbeat(request, resultCallback, errorCallback);
	}

	/// <summary>
	/// Send PlayerBehavior data to server.
	/// </summary>
	public static void SendPlayerBehaviorData(PlayerBehaviorRequest request)
	{
		// There is no callback here, so the caller learns neither success nor failure of the send.
		backendAPI.SendPlayerBehaviorData(request);
	}
}
