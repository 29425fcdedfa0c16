/*
 * Wraps the Facebook Unity SDK: initialization with app activation, login whose access token goes
 * to the game backend either to link the current account or to sign in, friend invites, opening
 * the fan page, and a product query that fills localized prices on matching currency bundles. Init
 * must have run before the other FB calls. A backend connect or login reply raises the static
 * OnSocialConnected event, which Init wires to AlmeliaDDNAManager.OnSocialConnected.
 */
using System;
using System.Collections.Generic;

using Facebook.Unity;
using Stratosphere;
using HttpMethod = Facebook.Unity.HttpMethod;

public class AlmeliaFacebookManager
{
	#region My Fanpage

	private const string fbApplicationWebAddress = "fb://page/1000000000000001";
	private const string fbWebAddress = "https://www.facebook.com/ExampleGamePage/";

	#endregion

	#region #FBInvite

	/// <summary>
	/// Raised with the service name and access token. The empty delegate initializer lets it be
	/// raised with no subscribers and not throw.
	/// </summary>
	public static event Action<string, string> OnSocialConnected = delegate { };

	#endregion

	/// <summary>
	/// Initializes the SDK only when it is not already initialized. Both branches then report
	/// FB.IsInitialized to callback, which may run after Init has returned.
	/// </summary>
	public static void Init(Action<bool> callback)
	{
		if (!FB.IsInitialized)
		{
			FB.Init(
				delegate()
				{
					UnityEngine.Debug.LogFormat("[SSLog] FB.Init:" + FB.IsInitialized );

					OnInit(FB.IsInitialized, delegate()
					{
						callback(FB.IsInitialized);
					});
				});
		}
		else
		{
			OnInit(FB.IsInitialized, delegate {
				callback(FB.IsInitialized);
			});
		}

		// Runs on every call, before an asynchronous init completes, so each Init call adds one
		// more subscription.
		OnSocialConnected += AlmeliaDDNAManager.OnSocialConnected;
	}

	/// <summary>
	/// ActivateApp is called only on a successful init, but callback always runs so the caller
	/// always gets an answer.
	/// </summary>
	private static void OnInit(bool isInitialized, Action callback)
	{
		if(isInitialized)
		{
			FB.ActivateApp();
		}
		callback();
	}

	/// <summary>
	/// Returns false until app data and a player profile exist. After that it returns the stored
	/// profile flag, not the SDK's login state.
	/// </summary>
	public static bool IsConnected()
	{
		if (GlobalAppData.instance != null && GlobalAppData.instance.playerProfile != null)
		{
			return GlobalAppData.instance.playerProfile.isFacebookConnected;
		}
		return false;
	}

	#region functions

	/// <summary>
	/// bConnect true links Facebook to the current backend account, and false signs in to the
	/// backend with Facebook. If a session already exists, the current token is reused and no
	/// dialog is shown.
	/// </summary>
	public static void FBLogin(bool bConnect, Action<bool> callback)
	{
		var permissions = new List<string>() { "public_profile", "email", "user_friends" };

		if (!FB.IsLoggedIn)
		{
			FB.LogInWithReadPermissions(permissions, result =>
			{
				HandleFbLogin(bConnect, result.AccessToken, callback);
			});
		}
		else
		{
			UnityEngine.Debug.Log("[SSLog] FB Already logged in");
			HandleFbLogin(bConnect, AccessToken.CurrentAccessToken, callback);
		}
	}

	private static void HandleFbLogin(bool bConnect, AccessToken accessToken, Action<bool> callback)
	{
		string socialId = null;
        string fbAccessToken = null;

		// A null token or an empty token string reports false without contacting the backend.
		if (accessToken != null && !string.IsNullOrEmpty(accessToken.TokenString))
		{
			UnityEngine.Debug.Log("[SSLog] accessToken.UserId: " + accessToken.UserId);
			foreach (var perm in accessToken.Permissions)
			{
				UnityEngine.Debug.Log(perm);
			}

			UnityEngine.Debug.Log("[SSLog] FB Login success.");
			socialId = accessToken.UserId;
            fbAccessToken = accessToken.TokenString;

			var request = new ConnectFacebookRequest
			{
				accessToken = fbAccessToken
			};

			if (bConnect)
			{
                // Both branches raise OnSocialConnected whenever the backend replies, whatever
                // success it reports. They then pass the backend's success flag on.
                BackendAPIWrapper.ConnectFacebook(request, delegate (bool success)
                {
                    OnSocialConnected("facebook", fbAccessToken);
                    callback(success);
                });
			}
			else
			{
                BackendAPIWrapper.LoginWithFacebook(request, delegate (LoginResult loginResult)
                {
                    OnSocialConnected("facebook", fbAccessToken);
                    callback(loginResult.success);
                });
			}
		}
		else
		{
			UnityEngine.Debug.Log("[SSLog] Tried FB Login, but failed. maybe cancelled.");
			callback(false);
		}
	}

	public static void FBLogout(Action<bool> callback)
	{
		BackendManager.Instance.SocialDisconnect(SocialServiceType.Facebook, callback);
	}

	/// <summary>
	/// Reports true only when the request dialog returns no error, is not cancelled and has a
	/// recipient list.
	/// </summary>
	public static void FBInviteFriends(Action<bool> callback)
	{
		bool invited = false;

		if (!FB.IsLoggedIn)
		{
			UnityEngine.Debug.Log("[SSLog] FB : you should login.");
			callback(false);
		}
		else
		{
			var locStr = StringUtility.GetLocalizedString("facebook_invite");
			FB.AppRequest(locStr, null, null, null, null, string.Empty, string.Empty, result =>
			{
				UnityEngine.Debug.Log("[SSLog] FB : AppInvite is done.");
				if (!string.IsNullOrEmpty(result.Error))
				{
					UnityEngine.Debug.LogWarning("[SSLog] FB : AppInviteError - " + result.Error);
				}
				if (string.IsNullOrEmpty( result.Error ) && !result.Cancelled && result.To != null)
				{

				    invited = true;
				}

				callback(invited);
			});
		}
	}

	public static void FBLikeFunction()
	{
		UnityEngine.Application.OpenURL(fbWebAddress);
	}

	public static void InitializePayment()
	{
		FB.API("app/products", HttpMethod.GET, ProductCallback);
	}

	/// <summary>
	/// Reads a "data" list of product dictionaries. Entries without a product_id, or whose id
	/// matches no bundle, are skipped. For a match, description, price and currency code are copied
	/// as strings and become null when absent.
	/// </summary>
	static void ProductCallback(IGraphResult result)
	{
		LogUtil.Info(JsonWrapper.SerializeObject(result.RawResult)) ;

		if (result != null)
		{
			var resultList = DictionaryExtensions.GetValueOrNull(result.ResultDictionary, "data") as IList<object>;
			if (resultList == null)
			{
				return;
			}
			foreach( var data in resultList )
			{
				var dicData = data as Dictionary<string, object>;
				if( dicData != null )
				{
					string bundleID = DictionaryExtensions.GetValueOrNull(dicData, "product_id" ) as string;
					if( string.IsNullOrEmpty(bundleID) == false )
					{
						currencyBundleData bundle = GlobalAppData.instance.currencyBundles.Find(x => x.GetBundleID() == bundleID );
						if( bundle != null )
						{
							bundle.localizedDescription = DictionaryExtensions.GetValueOrNull(dicData, "description") as string;;
							bundle.localizedPriceString = DictionaryExtensions.GetValueOrNull(dicData, "price") as string;;
							bundle.isoCurrencyCode = DictionaryExtensions.GetValueOrNull(dicData, "price_currency_code" ) as string;

							try
							{
								// The cents value is stored unscaled, so 199 becomes
								// localizedPrice 199. A missing value converts to 0, and an
								// unconvertible one is logged and leaves the old price.
								Decimal priceCents = System.Convert.ToDecimal(DictionaryExtensions.GetValueOrNull(dicData, "price_amount_cents" ));
								bundle.localizedPrice = priceCents;
							}
							catch(Exception ex)
							{
								UnityEngine.Debug.LogException(ex);
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Logs a purchase with the bundle's currency code. The bundle name and product id are sent as
	/// parameters, and the amount is narrowed to float.
	/// </summary>
	static void SendPaymentAppEvent(currencyBundleData bundle, string productID, double amountSpent)
	{
		var Parameters = new Dictionary<string, object>();
		Parameters["packageName"] = bundle.name;
		Parameters["packageID"] = productID;
		FB.LogPurchase(
			(float)amountSpent,
			bundle.isoCurrencyCode,
			Parameters
		);
	}

	public static void Purchase(string bundleID, Action<bool,int, string> purchaseCallback)
	{
		UnityEngine.Debug.Log("[SSLog] Facebook Purchase bundleID");
	}

	#endregion
}
