/*
 * Signs the player in to the game backend through Google Play Games. GoogleLogin configures and
 * activates the platform with profile and email scopes and authenticates the local user if needed.
 * OnGoogleAuthSuccess then fetches a server auth code, which AuthenticateGS sends to the backend.
 * The callback runs once on each path.
 */
using System;
using Stratosphere;
using UnityEngine;

public class GoogleLoginManager
{
	public static bool IsConnected()
	{
		return GlobalAppData.instance.playerProfile.isSocialAccount;
	}

	/// <summary>
	/// Unless bForce is set, a device-login session is refused with E_MethodMismatch before Play
	/// Games is touched. The platform is configured and activated again on every call that gets
	/// past this check.
	/// </summary>
	public static void GoogleLogin(bool bForce, bool bSwitch, Action<LoginResult> callback)
	{
		var dummy = new LoginResult();

		if (!bForce && BackendManager.CurrentLoginMethod == LoginMethodType.Device)
		{
			dummy.success = false;
			dummy.errorType = LoginErrorType.E_MethodMismatch;
			callback(dummy);
			return;
		}
		Debug.Log("[SSLog] Initialize GooglePlayPlatform");
		GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = true;

		var config = new GooglePlayGames.BasicApi.PlayGamesClientConfiguration.Builder()
			.AddOauthScope("profile")
			.AddOauthScope("email")
			.WithPermissionRationale("GET_ACCOUNTS")
			.Build();
		GooglePlayGames.PlayGamesPlatform.InitializeInstance(config);
		GooglePlayGames.PlayGamesPlatform.Activate();

		Debug.Log("[SSLog] Finished initializing GooglePlayPlatform");

		if (Social.localUser.authenticated)
		{
			Debug.Log("[SSLog] Already Authenticated");

			OnGoogleAuthSuccess(bForce, bSwitch, callback);
		}
		else
		{
			GooglePlayGames.PlayGamesPlatform.Instance.Authenticate((bool success) =>
			{
				Debug.Log("[SSLog] Authenticate result:" + success);

				if (success)
				{
					OnGoogleAuthSuccess(bForce, bSwitch, callback);
				}
				else
				{
					dummy.success = false;
					dummy.errorType = LoginErrorType.E_SigninFailed;
					callback(dummy);
				}
			});
		}
	}

	public static void Disconnect(Action<bool> callback)
	{
		BackendManager.Instance.SocialDisconnect(SocialServiceType.GooglePlay, callback);
	}

	private static void AuthenticateGS(bool bForce, bool bSwitch, string authCode, Action<LoginResult> callback)
	{
		var request = new LoginWithGoogleRequest
		{
			authCode = authCode,
			errorOnSwitch = !bSwitch
		};

		BackendAPIWrapper.LoginWithGoogle(request, result =>
		{

			if (result != null && result.success)
			{

			}
            else
			{
				// A null backend result is logged with an empty error type and still passed to
				// callback.
				LogUtil.Error("[SSLog] login error: " + ((result != null) ? (result.errorType.ToString()) : (string.Empty)));
			}
			callback(result);
		});
	}

	private static void OnGoogleAuthSuccess(bool bForce, bool bSwitch, Action<LoginResult> callback)
	{
		GooglePlayGames.PlayGamesPlatform.Instance.GetServerAuthCode((status, code) =>
		{
			Debug.Log("[SSLog] GetServerAuthCode. Status: " + status + " code: " + code);

			// Only a Success status forwards the code; any other status reports E_Unknown.
			if (status == GooglePlayGames.BasicApi.CommonStatusCodes.Success)
			{
				AuthenticateGS(bForce, bSwitch, code, callback);
			}
			else
			{
				Debug.LogErrorFormat("[SSLog] GetServerAuthCode Failed. Status:" + status);

				var dummy = new LoginResult();
				dummy.success = false;
				dummy.errorType = LoginErrorType.E_Unknown;
				callback(dummy);
			}

			return;
		});
	}
}
