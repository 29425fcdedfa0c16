/*
 * Implements the game's backend interface on top of the GameSparks SDK. Almost every public method
 * builds a GameSparks request, usually a LogEventRequest whose event key names a cloud script, and
 * sends it. The asynchronous response handler then maps the reply into one of the game's result
 * types, or passes the error JSON to an optional error callback. The three login paths all finish
 * in HandleAuthResponse, which runs the CC_CreateNewUser event before reporting success. Server
 * push messages reach the game only after Initialize has hooked the SDK listeners. From there they
 * are forwarded through static delegates that callers subscribe to. Some calls also write to
 * PlayerPrefs, GlobalAppData or BackendManager as side effects.
 */
using System;
using System.Collections.Generic;
using GameSparks.Api.Messages;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using Stratosphere;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Results are delivered only through callbacks raised from GameSparks response handlers, never as
/// return values, so a caller must not read any outcome as soon as a method returns. The listener
/// delegates are static, so every instance shares one set of subscribers.
/// </summary>
class GameSparksAPI : IBackendAPI
{
    /// <summary>
    /// Password sent with the random user name in sendChangeUserNameRequest and stored under the
    /// PlayerPrefs key "GuestPassword" once the server accepts it.
    /// </summary>
    const string GUEST_PASSWORD = "GUEST_PASSWORD_PLACEHOLDER";

    /// <summary>
    /// Multicast delegate fired by ScriptMessageListener with the typed message; it is null while
    /// nobody is subscribed, which is why each call site checks it first.
    /// </summary>
    static Action<GeneralScriptMessage> s_scriptMessageListeners;
    /// <summary>
    /// Subscribers receive each team chat message after TeamChatListener converts it into a
    /// NewsItem.
    /// </summary>
    private static Action<NewsItem> s_clanNewsListeners;
    /// <summary>
    /// Invoked by CallCloudCode on every failed cloud script call with the response's "error"
    /// string, which can be null when the error data has no such key.
    /// </summary>
    private static Action<string> s_errorMessageListeners;

    /// <summary>
    /// Hooks the SDK's static message events, so push messages are dropped until this runs. C#
    /// events keep duplicates, so a second call would make every message arrive twice.
    /// </summary>
    public void Initialize ()
    {
        TeamChatMessage.Listener += TeamChatListener;
        ScriptMessage.Listener += ScriptMessageListener;
    }

    public bool IsAvailable ()
    {
        // Reflects the SDK's own availability flag; callers can check it before sending requests.
        return GS.Available;
    }

    /// <summary>
    /// Returns the JSON text of a nested GSData stored under key. The as-cast yields null for
    /// values of any other type, such as a plain string or number, and a null dictionary also gives
    /// null.
    /// </summary>
    public string GetJsonValue (IDictionary<string, object> data, string key)
    {
        if (data != null)
        {
            GSData value = data.GetValueOrNull (key) as GSData;
            if (value != null)
                return value.JSON;
        }

        return null;
    }

    /// <summary>
    /// Shared completion step for the Google, Facebook and device logins. On success, AuthToken
    /// becomes the session ticket and UserId becomes uid. newlyCreated is true only when NewPlayer
    /// has a value and that value is true, so a missing flag counts as an existing player.
    /// </summary>
    public static void HandleAuthResponse (AuthenticationResponse response, Action<LoginResult> resultCallback)
    {
        if (!response.HasErrors)
        {
            LogUtil.Info ("[SSLog] Player Authenticated.");

            var resultData = new LoginResult { success = true, errorType = LoginErrorType.S_OK, sessionTicket = response.AuthToken, uid = response.UserId, newlyCreated = (response.NewPlayer.HasValue && response.NewPlayer.Value) ? true : false };

            // The caller's callback is deferred until the CC_CreateNewUser event returns. That
            // helper calls back whether or not the event failed, so a failure there never turns a
            // successful login into an error.
            CheckProfileDataVersion(() =>
                {
                    resultCallback(resultData);
                });
        }
        else
        {
            LogUtil.Error("[SSLog] Error. " + response.Errors.JSON);

            // Only an error payload containing the key "errorOnSwitch" becomes E_SwitchAccount;
            // every other error, whatever its content, is reported as E_Unknown.
            LoginErrorType errorType = LoginErrorType.E_Unknown;
            if (response.Errors.ContainsKey("errorOnSwitch"))
            {
                errorType = LoginErrorType.E_SwitchAccount;
            }

            var resultData = new LoginResult { success = false, errorType = errorType };
            resultCallback(resultData);
        }
    }

    public void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback)
    {
        // The DeviceAuthenticationRequest is built first because its JSONData already carries an
        // SDK-supplied "deviceId", which serves as the initial id on a first launch.
        var req = new DeviceAuthenticationRequest();
        string deviceIdAddon = string.Empty;

        // The suffix is non-empty only on the Windows standalone player; on every other platform
        // the appends below leave the id unchanged.
        if (Application.platform == RuntimePlatform.WindowsPlayer)
        {
            deviceIdAddon += "_device";
        }

        string deviceId = req.JSONData["deviceId"] as string;
        // The first launch stores the SDK's id under "DevID", and later launches replace the SDK
        // value with the stored one, so the same backend player is authenticated across sessions.
        // The stored value never includes the suffix, so the suffix does not pile up from one
        // login to the next.
        if (PlayerPrefs.HasKey("DevID"))
        {
            deviceId = PlayerPrefs.GetString("DevID");
        }
        else
        {
            PlayerPrefs.SetString("DevID", deviceId);
            PlayerPrefs.Save();
        }

        // The stored id is written back into the request before the suffix is added, because the
        // request's own value may differ from the persisted one.
        req.JSONData["deviceId"] = deviceId;
        req.JSONData["deviceId"] += deviceIdAddon;
        req.JSONData["deviceId"] += deviceIdAddon;

        // The logged id is the final value after the platform suffix, which is exactly what the
        // server receives.
        string log = string.Format("[SSLog] GameSpark Login Started - your custom id is " + req.JSONData["deviceId"]);
        LogUtil.Info(log);

        // Authentication result handling is identical for all login paths and lives in
        // HandleAuthResponse.
        req.Send((response) =>
            {
                HandleAuthResponse(response, resultCallback);
            });
    }

    public void LoginWithGoogle(LoginWithGoogleRequest request, Action<LoginResult> resultCallback)
    {
        // The Google auth code is exchanged server-side. errorOnSwitch from the caller is what
        // lets HandleAuthResponse report E_SwitchAccount, and switch-if-possible is on so an
        // account already linked to this Google identity is used.
        var req = new GooglePlayConnectRequest ();
        req.SetErrorOnSwitch (request.errorOnSwitch).
        SetSwitchIfPossible (true).
        SetCode (request.authCode).
        SetDisplayName ("gUser").
        SetGooglePlusScope (false).
        SetProfileScope (true).
        SetRedirectUri ("http://www.gamesparks.com/oauth2callback");

        req.Send ((response) => 
            {
                HandleAuthResponse (response, resultCallback);
            });
    }

    public void LoginWithFacebook(ConnectFacebookRequest request, Action<LoginResult> resultCallback)
    {
        bool SEND_TO_CURRENT_USER_DEBUG = false;
        // The local flag is false, so switch-if-possible is off. Do-not-link is true, so the token
        // authenticates without attaching Facebook to the player who is currently signed in.
        var req = new FacebookConnectRequest();
        req.SetAccessToken(request.accessToken).
            SetDoNotLinkToCurrentPlayer(true).
            SetSwitchIfPossible(SEND_TO_CURRENT_USER_DEBUG);

        req.Send((response) => {
            HandleAuthResponse (response, resultCallback);
        });
    }

    // The function used to link the user social account for the first time.
    public void ConnectFacebook(ConnectFacebookRequest request, Action<bool> resultCallback)
    {
        // Same request as LoginWithFacebook except that do-not-link is false, which attaches the
        // Facebook identity to the player who is currently authenticated.
        bool SEND_TO_CURRENT_USER_DEBUG = false;
        var req = new FacebookConnectRequest();
        req.SetAccessToken(request.accessToken).
        SetDoNotLinkToCurrentPlayer(false).
        SetSwitchIfPossible(SEND_TO_CURRENT_USER_DEBUG);

        req.Send((response) =>
            {
                if(response.HasErrors)
                    Debug.LogError("[SSLog] ConnectFacebook has an error:" + response.Errors.JSON);
                // Reduces the response to a single bool: true exactly when the server reported no
                // errors. Error details go only to the log.
                resultCallback(response.HasErrors == false);
        });    
    }

    //Script to disconnect
    //Call this script method after setting the user name to unique
    //You can find the SocialSystemIDs from this document => http://docs.gamesparks.com/player-management/social-services/social-ids-service-connections.html
    public void SocialDisconnect(SocialServiceType socialType, Action<bool> resultCallback)
    {
        // Maps the service to the GameSparks system id used by the disconnect request. Google
        // Play, Game Center and Facebook also set changeName, so the account first gets a random
        // user name and password and keeps a way to sign in once the social link is removed.
        string systemID = null;
        bool changeName = false;
        switch(socialType)
        {
            case SocialServiceType.GooglePlay:
                systemID = "GY";
                changeName = true;
                break;
            case SocialServiceType.GameCenter:
                systemID = "GC";
                changeName = true;
                break;
            case SocialServiceType.Facebook:
                systemID = "FB";
                changeName = true;
                break;
            default:
                break;
        }

        if(changeName)
        {
            // Disconnect is attempted only after the rename succeeds. If the rename fails, the
            // caller gets false and no disconnect request is sent.
            sendChangeUserNameRequest(delegate(bool success) {
                Debug.LogFormat("[SSLog] sendChangeUserNameRequest:{0}", success);
                if(success)
                {
                    sendSocialDisconnectRequest(systemID, delegate(bool successDisconnect) {
                        Debug.LogFormat("[SSLog] successDisconnect:{0}", successDisconnect);
                        resultCallback(successDisconnect);
                    });
                }
                else
                {
                    resultCallback(false);
                }
            });
        }else {
            // Service types outside the three handled cases skip the rename step and go straight
            // to the disconnect request.
            sendSocialDisconnectRequest(systemID, resultCallback);
        }
    }

    //The username and the password must be unique
    //Weird requirement of a script : the password must contain an upper case letter, a lower case letter and a number
    private void sendChangeUserNameRequest(Action<bool> callback)
    {
        // Since we cannot take user name here, we must generate a random unique userid we can use it as "username", and save this unique identifier to local device.
        // So, if we login with the same device again, we provide the unique id as username to login.
        Guid uniqueID = Guid.NewGuid();
        // A fresh GUID string (36 characters with hyphens) is used as the user name, paired with
        // the fixed password.
        string pass = GUEST_PASSWORD;
        var req = new ChangeUserDetailsRequest();
        req.SetUserName(uniqueID.ToString())
        .SetNewPassword(pass);

        // Credentials are saved to PlayerPrefs only after the server accepts them, so the device
        // never stores a name and password the backend rejected. The callback still runs in both
        // cases.
        req.Send((response) => {
                if(!response.HasErrors)
                {
                    PlayerPrefs.SetString("GuestName", uniqueID.ToString());
                    PlayerPrefs.SetString("GuestPassword", pass);
                    PlayerPrefs.Save(); 
                }
                callback(!response.HasErrors);
            });        
    }

    /// <summary>
    /// Sends one disconnect for the given system id. It logs the outcome and reports true only when
    /// the response has no errors.
    /// </summary>
    private void sendSocialDisconnectRequest(string systemID, Action<bool> callback)
    {
        var req = new SocialDisconnectRequest();
        req.SetSystemId(systemID);
        req.Send((response) => {
            if(response.HasErrors)
                Debug.LogError("[SSLog] SocialDisconnect has an error:" + response.Errors.JSON);
            bool success = !response.HasErrors;
            Debug.LogFormat("[SSLog] sendSocialDisconnectRequest:{0}", success);
            callback(success);
            });
    }

    /// <summary>
    /// Sends the CC_CreateNewUser event with the AppsFlyer deeplink path and raw string read at
    /// this moment. The callback runs on both success and failure, because login completion depends
    /// on it. It is static because the static HandleAuthResponse calls it.
    /// </summary>
    static void CheckProfileDataVersion(Action resultCallback)
    {
        var cloudRequest = new LogEventRequest();
        Debug.Log("[SSLog] CC_CreateNewUser - deeplink:" + AppsFlyerTrackerCallbacks.deeplinkPath);
        cloudRequest.SetEventKey("CC_CreateNewUser")
        .SetEventAttribute("deeplink", AppsFlyerTrackerCallbacks.deeplinkPath)
        .SetEventAttribute("rawDeeplink", AppsFlyerTrackerCallbacks.deeplinkRawString);
        cloudRequest.Send((response) =>
        {
            if (response.HasErrors)
            {
                LogUtil.Error("CC_CreateNewUser has failed. " + response.Errors.JSON.ToString());
            }

            resultCallback();
        });    
    }

    //Get User data and call callback if success [REFACTORED]
    public void GetUserData (GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<string> errorCallback = null)
    {
        // Profile data comes from the account details response rather than the request argument. A
        // missing response or ScriptData ends the call with "No response from GetUserData" before
        // HasErrors is checked, so in that case the server's error JSON is not passed on.
        var accountDetailsRequest = new AccountDetailsRequest();
        accountDetailsRequest.Send((response) =>
            {
                if (response == null || response.ScriptData == null)
                {
                    if (errorCallback != null) 
                    {
                        errorCallback("No response from GetUserData");
                    }
                    return;
                }

                if (!response.HasErrors)
                {
                    LogUtil.Info ("Account Details. " + response);

                    var resultData = new GetUserDataResult();
                    resultData.userData = new ProfileData();

                    // The profile is stored as JSON under the "custom" key of ScriptData; an
                    // absent or empty entry is reported as "No customData" and resultCallback is
                    // not called.
                    GSData jsonGSData = response.ScriptData.GetGSData("custom");                

                    if (jsonGSData == null || string.IsNullOrEmpty(jsonGSData.JSON)) 
                    {
                        if (errorCallback != null) 
                        {
                            errorCallback("No customData");
                        }            
                        return;
                    }

                    resultData.userData = Stratosphere.JsonWrapper.DeserializeObject<ProfileData>(jsonGSData.JSON);

                    if (resultData.userData == null)
                    {
                        if (errorCallback != null) 
                        {
                            errorCallback("Cannot deserialize userdata");
                        }            
                        return;       
                    }

                    // A zero balance in the stored profile is replaced by the matching account
                    // currency. For example, softCurrency 0 with Currency1 150 becomes 150, while
                    // softCurrency 20 stays 20 whatever Currency1 is. Currency2 feeds hardCurrency
                    // and Currency3 feeds firstTimeBuyerToken in the same way.
                    if(resultData.userData.softCurrency == 0)
                    {
                        resultData.userData.softCurrency = (int)response.Currency1.Value;
                    }

                    if(resultData.userData.hardCurrency == 0)
                    {
                        resultData.userData.hardCurrency = (int)response.Currency2.Value;
                    }
                    if (resultData.userData.firstTimeBuyerToken == 0)
                    {
                        resultData.userData.firstTimeBuyerToken = (int)response.Currency3.Value;
                    }
                    // add userId and shortId.
                    if (!string.IsNullOrEmpty(response.UserId))
                    {
                        resultData.userData.userID = response.UserId;
                        // shortID is the last 8 characters of the user id. A 24-character id gives
                        // Substring(16), its final 8 characters; an id shorter than 8 leaves
                        // shortID at its deserialized value.
                        if(resultData.userData.userID.Length >= 8)
                        {
                            // apply the last 8 charactors as the short id.
                            string shortID = resultData.userData.userID.Substring(resultData.userData.userID.Length - 8);
                            resultData.userData.shortID = shortID;
                        }
                    }

                    LoginMethodType loginMethodType = LoginMethodType.Device;
                    // As BaseData of respone.ExternalIds always has a data with empty key(although noting has linked to this account), we have to confirm there is non-empty data.
                    if(response.ExternalIds.BaseData.Count > 0 )
                    {
                        // "GY" marks a linked Google Play identity, which flags the profile as a
                        // social account and switches the login method to Social. "FB" only sets
                        // isFacebookConnected and does not change the login method.
                        string socialId = "GY";
                        if(response.ExternalIds.BaseData.ContainsKey(socialId))
                        {
                            resultData.userData.isSocialAccount = true;
                            loginMethodType = LoginMethodType.Social;
                        }
                        if(response.ExternalIds.BaseData.ContainsKey("FB"))
                        {
                            resultData.userData.isFacebookConnected = true;
                        }
                    }
                    // The global login method is updated as a side effect before the result is
                    // delivered, so subscribers of resultCallback already see the new value.
                    BackendManager.CurrentLoginMethod = loginMethodType;
                    resultCallback(resultData);
                }
                else
                {
                    // Server errors are logged and forwarded as JSON text; with no errorCallback
                    // the failure is only visible in the log.
                    LogUtil.Error("Error. " + response.Errors.JSON.ToString());
                    if (errorCallback != null) 
                    {
                        errorCallback(response.Errors.JSON.ToString());
                    }
                }
            });
    }

    //Update User Data [REFACTORED]
    public void UpdateUserData (UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<string> errorCallback = null)
    {
        // Values whose runtime type is generic, such as lists and dictionaries, are serialized to
        // JSON and added as nested objects so the script receives structure rather than a type
        // name. Null values and non-generic values are added as they are.
        GSRequestData jsonData = new GSRequestData();
        foreach (KeyValuePair<string, object> entry in request.userData)
        {
            if (entry.Value != null && entry.Value.GetType().IsGenericType)
            {
                string jsonString = string.Empty;
                jsonString = Stratosphere.JsonWrapper.SerializeObject(entry.Value);
                jsonData.AddJSONStringAsObject(entry.Key, jsonString);
            }
            else
            {
                jsonData.Add(entry.Key, entry.Value);
            }
        }

        // The whole profile map travels as a single "userData" attribute of CC_UpdateUserDataV3;
        // success yields an empty result object with no data from the reply.
        var cloudRequest = new LogEventRequest();
        cloudRequest.SetEventKey("CC_UpdateUserDataV3")    
        .SetEventAttribute("userData", jsonData);

        cloudRequest.Send((response) =>
            {
                if (!response.HasErrors)
                {
                    var resultData = new UpdateUserDataResult();
                    resultCallback (resultData);
                }
                else
                {
                    if (errorCallback != null)
                        errorCallback (response.Errors.JSON.ToString());
                }
            });
    }

    // Try to open Slot 01 (outside of match reward) in Lucky Box. Backend will return the content to collect (if any)
    // Request CC_CollectLuckyBox script. Recieved rawResult/matchType/eMatchType and lbGauze. [REFACTORED]
    public void CollectLuckyBox(CollectLuckyBoxRequest request, Action<CollectLuckyBoxResult> resultCallback, Action<string> errorCallback = null)
    {
        // The match type enum is sent as its integer value. rawResult keeps the entire ScriptData
        // JSON, while resultData is filled only when a "result" entry exists and stays null
        // otherwise.
        var cloudRequest = new LogEventRequest();

        cloudRequest.SetEventKey("CC_CollectLuckyBox")
        .SetEventAttribute("matchType", (int)request.eMatchType)
        .SetEventAttribute("lbGauge", request.lbGauge)
        .SetEventAttribute("arenaLevel", request.arenaLevel);

        cloudRequest.Send((response) =>
            {
                if (response.HasErrors)
                {
                    LogUtil.Error("CollectLuckyBox has failed. " + response.Errors.JSON.ToString());
                    if (errorCallback != null) 
                    {
                        errorCallback (response.Errors.JSON.ToString());
                    }
                }
                else
                {
                    CollectLuckyBoxResult resultData = new CollectLuckyBoxResult();
                    resultData.rawResult = response.ScriptData.JSON.ToString();
                    GSData jsonGSData = response.ScriptData.GetGSData("result");

                    if (jsonGSData != null)
                    {
                        resultData.resultData = Stratosphere.JsonWrapper.DeserializeObject<CollectLuckyBoxResultData>(jsonGSData.JSON);
                    }

                    resultCallback(resultData);
                }
            });
    }

    // Open Lucky Box
    // Request CC_OpenLuckyBox script. Recieved rawResult. [REFACTORED]
    public void OpenLuckyBox(OpenLuckyBoxRequest request, Action<OpenLuckyBoxResult> resultCallback, Action<string> errorCallback = null)
    {
        // Sends the slot type as an integer together with the box id, both costs, the local time
        // and the opened inventory slot. On success it also updates the locally cached profile.
        var cloudRequest = new LogEventRequest();

        cloudRequest.SetEventKey("CC_OpenLuckyBox")
        .SetEventAttribute("slotType", (int)request.slotType)
        .SetEventAttribute("idBox", request.idBox)
        .SetEventAttribute("costSC", request.costSC)
        .SetEventAttribute("costHC", request.costHC)
        .SetEventAttribute("localDateTime", request.localDateTime) 
        .SetEventAttribute("boxSlot", request.openedLBSlot);

        cloudRequest.Send((response) =>
            {
                if (response.HasErrors)
                {
                    LogUtil.Error("OpenLuckyBox has failed. " + response.Errors.JSON.ToString());
                    if (errorCallback != null) 
                    {
                        errorCallback (response.Errors.JSON.ToString());
                    }
                }
                else
                {
                    // The script can report a logical failure inside a response that has no
                    // transport errors by setting ERROR_MSG; that text is logged and passed to
                    // errorCallback.
                    if (response.ScriptData.ContainsKey("ERROR_MSG"))
                    {
                        LogUtil.Error("OpenLuckyBox has failed. " + response.ScriptData.GetString("ERROR_MSG"));
                        if (errorCallback != null) 
                        {
                            errorCallback (response.ScriptData.GetString("ERROR_MSG"));
                        }
                    }

                    OpenLuckyBoxResult resultData = new OpenLuckyBoxResult();
                    resultData.rawResult = response.ScriptData.JSON.ToString();
                    GSData jsonGSData = response.ScriptData.GetGSData("result");

                    if (jsonGSData != null)
                    {
                        resultData.resultData = Stratosphere.JsonWrapper.DeserializeObject<OpenLuckyBoxResultData>(jsonGSData.JSON);
                    }

                    // extract updatedHCAmount from backend.
                    if(response.ScriptData.BaseData.ContainsKey("updatedHCAmount"))
                    {
                        // JSON numbers arrive boxed as double, so the value is first unboxed to
                        // double and then truncated to int; 250.0 becomes 250. Unboxing straight
                        // to int would throw InvalidCastException.
                        object updatedHCAmount = response.ScriptData.BaseData["updatedHCAmount"];
                        GlobalAppData.instance.playerProfile.hardCurrency = (int)(double)updatedHCAmount;
                    }

                    // update account.
                    if(request.openedLBSlot >= 0)
                        GlobalAppData.instance.playerProfile.luckyBoxInventory[request.openedLBSlot] = null;

                    resultCallback(resultData);
                }
            });
    }

    // Get Lucky Box status DateTime. Check CC_GetLuckyBoxStatusV2 script. localDateTime and recieved result. [REFACTORED]
    public void GetLuckyBoxStatus ( GetLuckyBoxStatusRequest request, Action<GetLuckyBoxStatusResult> resultCallback, Action<string> errorCallback = null)
    {
        // Only the local date-time is sent; the status is deserialized from "result" and stays
        // null in the result when that key is absent.
        var cloudRequest = new LogEventRequest();

        cloudRequest.SetEventKey("CC_GetLuckyBoxStatusV2")
        .SetEventAttribute("localDateTime", request.localDateTime);

        cloudRequest.Send((response) =>
            {
                if (response.HasErrors)
                {
                    LogUtil.Error("CC_GetLuckyBoxStatus has failed. " + response.Errors.JSON.ToString());
                    if (errorCallback != null) 
                    {
                        errorCallback (response.Errors.JSON.ToString());
                    }
                }
                else
                {
                    GetLuckyBoxStatusResult resultData = new GetLuckyBoxStatusResult();
                    GSData jsonGSData = response.ScriptData.GetGSData("result");
                    if (jsonGSData != null)
                    {
                        resultData.resultData = Stratosphere.JsonWrapper.DeserializeObject<LuckyBox.LuckyBoxStatus>(jsonGSData.JSON);
                    }
                    resultCallback (resultData);
                }
            });
    }

    // Send player's match result. Check CC_UpdateMatchResult script. Recieved levelGain and rawResult. [REFACTORED]
    public void PostMatchResult(PostMatchResultRequest request, Action<PostMatchResultResult> resultCallback, Action<string> errorCallback = null)
    {
        var cloudRequest = new LogEventRequest();
        // The event key carries the V2 suffix while the log text names the older script. When the
        // reply has no "result" entry, resultCallback receives null rather than an empty object,
        // so callers must handle null.
        cloudRequest.SetEventKey("CC_UpdateMatchResult_V2")
        .SetEventAttribute("win", request.win)
        .SetEventAttribute("enemyTrophies", request.enemyTrophies)
        .SetEventAttribute("towers", request.destroyedTowers)
        .SetEventAttribute("matchType", request.matchType)
        .SetEventAttribute("npcId", request.npcId)
        .SetEventAttribute("localDateTime", request.localDateTime);

        cloudRequest.Send((response) =>
            {
                if (response.HasErrors)
                {
                    LogUtil.Error("CC_UpdateMatchResult has failed. " + response.Errors.JSON.ToString());
                    if (errorCallback != null) 
                    {
                        errorCallback (response.Errors.JSON.ToString());
                    }
                }
                else
                {
                    PostMatchResultResult resultData = null;
                    GSData jsonGSData = response.ScriptData.GetGSData("result");
                    
                    if (jsonGSData != null)
                    {
                        resultData = Stratosphere.JsonWrapper.DeserializeObject<PostMatchResultResult>(jsonGSData.JSON);
                    }

                    resultCallback (resultData);
                }
            });
    }

    // Send player's challenge match result.
    public void PostChallengeMatchResult(PostChallengeMatchResultRequest request, Action<PostChallengeMatchResultResult> resultCallback, Action<string> errorCallback = null)
    {
        // Failures here are logged as warnings, not errors. As with PostMatchResult, a missing
        // "result" entry hands null to resultCallback.
        var cloudRequest = new LogEventRequest();
        cloudRequest.SetEventKey("CC_UpdateChallengeMatchResult")
        .SetEventAttribute("win", request.win)
        .SetEventAttribute("challengeInstanceID", request.challengeInstanceID);

        cloudRequest.Send((response) =>
            {
                if (response.HasErrors)
                {
                    Debug.LogWarning("CC_UpdateChallengeMatchResult has failed. " + response.Errors.JSON.ToString());
                    if (errorCallback != null) 
                    {
                        errorCallback (response.Errors.JSON.ToString());
                    }
                }
                else
                {
                    PostChallengeMatchResultResult resultData = null;
                    GSData jsonGSData = response.ScriptData.GetGSData("result");

                    if (jsonGSData != null)
                    {
                        resultData = Stratosphere.JsonWrapper.DeserializeObject<PostChallengeMatchResultResult>(jsonGSData.JSON);
                    }

                    resultCallback (resultData);
                }
            });
    }

    // Calls CC_UpdateLeaderboardScore cloud script. Sends player score [REFACTORED]
    public void PostLeaderboardScore(PostLeaderboardScoreRequest request, Action<PostLeaderboardScoreResult> resultCallback, Action<string> errorCallback = null)
    {
        // Only the trophy count is sent; the deserialized "result" or null is passed on.
        var cloudRequest = new LogEventRequest();
        cloudRequest.SetEventKey("CC_UpdateLeaderboardScore")
        .SetEventAttribute("trophies", request.trophies);

        cloudRequest.Send((response) =>
            {
                if (response.HasErrors)
                {
                    LogUtil.Error("CC_UpdateLeaderboardScore has failed. " + response.Errors.JSON.ToString());
                    if (errorCallback != null) 
                    {
                        errorCallback (response.Errors.JSON.ToString());
                    }
                }
                else
                {
                    PostLeaderboardScoreResult resultData = null;
                    GSData jsonGSData = response.ScriptData.GetGSData("result");

                    if (jsonGSData != null)
                    {
                        resultData = Stratosphere.JsonWrapper.DeserializeObject<PostLeaderboardScoreResult>(jsonGSData.JSON);
                    }

                    resultCallback (resultData);
                }
            });
    }

    // Purchase gem bundle IAP - Google Wallet Version [REFACTORED]
    public void PurchaseCurrencyBundle_Google(PurchaseCurrencyBundle_GoogleRequest request, Action<PurchaseCurrencyBundleResult> resultCallback, Action<string> errorCallback = null)
    {
        // The Google Play signature and signed purchase data are sent for server-side validation.
        // On any error the caller receives the fixed text "error" rather than the server's error
        // JSON.
        var req = new GooglePlayBuyGoodsRequest();
        req.SetSignature(request.iapSignature)
            .SetSignedData(request.iapData);
        req.Send((response) =>
            {
                if (response.HasErrors)
                {
                    Debug.Log("[SSLog] GooglePlayBuyGoodsRequest failed. " + response.Errors.ToString());
                    errorCallback("error");             
                }
                else
                {
                    PurchaseCurrencyBundleResult resultData = new PurchaseCurrencyBundleResult();

                    foreach(string id in response.TransactionIds)
                    {
                        Debug.LogFormat("[SSLog] BuyGoods Response-TransactionIds:{0}", id);
                    }

                    // Only the first transaction id is kept, and currencyConsumed falls back to 0
                    // when the server omits it.
                    if (response.TransactionIds != null && response.TransactionIds.Count > 0)
                        resultData.transactionID = response.TransactionIds[0];
                    resultData.currencyConsumed = response.CurrencyConsumed.HasValue ? response.CurrencyConsumed.Value : 0; 
                    resultCallback(resultData);
                }
            });
    }

    // Purchase gem bundle IAP - App Store Version [REFACTORED]
    public void PurchaseCurrencyBundle_iOS(PurchaseCurrencyBundle_iOSRequest request, Action<PurchaseCurrencyBundleResult> resultCallback, Action<string> errorCallback = null)
    {
        // Apple receipt validation; isSandbox tells the server to check the receipt against the
        // sandbox store rather than production.
        var req = new IOSBuyGoodsRequest();
        req.SetReceipt(request.receipt)
            .SetSandbox(request.isSandbox);
            
        req.Send((response) => {
            if (response.HasErrors)
            {
                Debug.Log("[SSLog] IOSBuyGoodsRequest failed. " + response.Errors.ToString());
                errorCallback("error");
            }
            else
            {
                PurchaseCurrencyBundleResult resultData = new PurchaseCurrencyBundleResult();

                foreach(string id in response.TransactionIds)
                {
                    Debug.LogFormat("[SSLog] BuyGoods Response-TransactionIds:{0}", id);
                }

                // Same mapping as the Google path: first transaction id only, and 0 consumed when
                // the value is missing.
                if (response.TransactionIds != null && response.TransactionIds.Count > 0)
                    resultData.transactionID = response.TransactionIds[0];
                resultData.currencyConsumed = response.CurrencyConsumed.HasValue ? response.CurrencyConsumed.Value : 0; 
                resultCallback(resultData);
            }
        });
    }

    // Gets store current status. This is used for special offer iap [REFACTORED]
    public void GetStoreStatus(GetStoreStatusRequest request, Action<GetStoreStatusResult> resultCallback, Action<string> errorCallback = null)
    {
        var cloudRequest = new LogEventRequest();
        // The script name is held in a local so that the same text appears in the failure log.
        string scriptName = "CC_GetStoreStatus";

        cloudRequest.SetEventKey(scriptName)
        .SetEventAttribute("localDate", request.localDate);

        cloudRequest.Send((response) =>
            {
                if (response.HasErrors)
                {
                    LogUtil.Error("[SSLog] " + scriptName + " has failed. " + response.Errors.JSON.ToString());
                    if (errorCallback != null) 
                    {
                        errorCallback (response.Errors.JSON.ToString());
                    }
                } 
                else
                {
                    GetStoreStatusResult resultData = new GetStoreStatusResult();

                    GSData jsonGSData = response.ScriptData.GetGSData("result");

                    if (jsonGSData != null)
                    {
                        // storeStatus stays null when the reply has no "result" entry; a result
                        // object is still delivered.
                        resultData.storeStatus = Stratosphere.JsonWrapper.DeserializeObject<StoreStatus>(jsonGSData.JSON);
                    }

                    resultCallback (resultData);
                }
            });
    }

    public void UpdateStoreStatus(UpdateStoreStatusRequest request, Action<UpdateStoreStatusResult> resultCallback, Action<string> errorCallback = null)
    {
        var cloudRequest = new LogEventRequest();
        string scriptName = "CC_UpdateStoreStatus";

        // Sends the card id and amount with the local date; the reply carries the store status
        // after the script applies the change.
        cloudRequest.SetEventKey(scriptName)
        .SetEventAttribute("localDate", request.localDate)
        .SetEventAttribute("cardID", request.cardID)
        .SetEventAttribute("amount", request.amount);

        cloudRequest.Send((response) =>
            {
                if (response.HasErrors)
                {
                    LogUtil.Error("[SSLog] " + scriptName + " has failed. " + response.Errors.JSON.ToString());
                    if (errorCallback != null) 
                    {
                        errorCallback (response.Errors.JSON.ToString());
                    }
                }
                else
                {
                    UpdateStoreStatusResult resultData = new UpdateStoreStatusResult();

                    GSData jsonGSData = response.ScriptData.GetGSData("result");

                    if (jsonGSData != null)
                    {
                        resultData.storeStatus = Stratosphere.JsonWrapper.DeserializeObject<StoreStatus>(jsonGSData.JSON);
                    }

                    resultCallback(resultData);
                }
            });
    }

    public void UpsertClan (UpsertClanRequest request, Action<CreateClanResult> resultCallback, Action<string> errorCallback = null)
    {
        var cloudRequest = new LogEventRequest();
        string scriptName = "CC_UpsertClan";

        // isPrivate is sent as 1 or 0, and commandType is passed to the script unchanged.
        cloudRequest.SetEventKey(scriptName)
        .SetEventAttribute("clanName", request.clanName)
        .SetEventAttribute("clanDesc", request.clanDesc)
        .SetEventAttribute("emblemID", request.emblemID)
        .SetEventAttribute("minTrophies", request.minimumTrophies)
        .SetEventAttribute("isPrivate", request.isPrivate ? 1 : 0)
        .SetEventAttribute("commandType", request.commandType);

        cloudRequest.Send((response) =>
            {
                if (response.HasErrors)
                {
                    LogUtil.Error("[SSLog] " + scriptName + " has failed. " + response.Errors.JSON.ToString());
                    if (errorCallback != null) 
                    {
                        errorCallback (response.Errors.JSON.ToString());
                    }
                }
                else
                {
                    CreateClanResult resultData = null;

                    // resultData is left null when ScriptData or its "result" entry is missing,
                    // and that null is what resultCallback receives.
                    if (response.ScriptData != null)
                    {
                        GSData jsonGSData = response.ScriptData.GetGSData("result");
                        if (jsonGSData != null)
                        {
                            resultData = Stratosphere.JsonWrapper.DeserializeObject<CreateClanResult>(jsonGSData.JSON);    
                        }
                    }

                    resultCallback(resultData);
                }
            });
    }

    /// <summary>
    /// Builds a typed message from the "msgType" field and forwards it to the static subscribers.
    /// Only General, ProfileUpdated and MyFarmUpdated are recognized. Messages with any other type,
    /// or with no msgType, are dropped without notice.
    /// </summary>
    void ScriptMessageListener(GameSparks.Api.Messages.ScriptMessage msg)
    {
        Debug.Log(msg.JSONString);
        if (msg.Data != null && msg.Data.ContainsKey("msgType"))
        {
            GeneralScriptMessage message = null;
            string msgType = msg.Data.GetString("msgType");
            if (msgType == "General")
            {
                message = new GeneralScriptMessage();
            }
            else if (msgType == "ProfileUpdated")
            {
                message = new ProfileUpdatedMessage();
            }
            else if (msgType == "MyFarmUpdated")
            {
                message = new MyFarmUpdatedMessage();
            }

            if (message != null)
            {
                // The whole Data JSON, including msgType, goes to Deserialize, so each subclass
                // reads its own fields from the same payload.
                message.Deserialize(msg.Data.JSON);
                if (s_scriptMessageListeners != null)
                    s_scriptMessageListeners(message);
            }
        }
    }

    public void RegisterGeneralScriptMessageListener(Action<GeneralScriptMessage> listener)
    {
        // Adding to a null delegate creates it, so the first registration needs no setup. The same
        // handler added twice is invoked twice.
        s_scriptMessageListeners += listener;
    }

    public void UnRegisterGeneralScriptMessageListener(Action<GeneralScriptMessage> listener)
    {
        // Removing a handler that was never added leaves the delegate unchanged.
        s_scriptMessageListeners -= listener;
    }

    public void RegisterClanNewsListener(Action<NewsItem> listener)
    {
        s_clanNewsListeners += listener;
    }

    public void UnRegisterClanNewsListener(Action<NewsItem> listener)
    {
        // When the last clan news subscriber leaves, the delegate becomes null and the SDK team
        // chat hook set in Initialize is detached too.
        s_clanNewsListeners -= listener;
        if (s_clanNewsListeners == null)
        {
            TeamChatMessage.Listener -= TeamChatListener;
        }
    }
    public static void RegisterErrorMessageListener(Action<string> listener)
    {
        // Static so callers can subscribe without a backend instance; CallCloudCode raises it on
        // every failed script call.
        s_errorMessageListeners += listener;
    }
    
    public static void UnRegisterErrorMessageListener(Action<string> listener)
    {
        s_errorMessageListeners -= listener;
    }

    /// <summary>
    /// Converts each team chat message to a NewsItem and overwrites its id with the chat message id
    /// before broadcasting to clan news subscribers.
    /// </summary>
    public void TeamChatListener(TeamChatMessage message)
    {
        Debug.Log(message);
        NewsItem news = GameSparksDeserializationHelper.GetNewsItemFromTeamChatMessage(message);
        news.id = message.ChatMessageId;
        if (s_clanNewsListeners != null)
            s_clanNewsListeners(news);
    }

    // Dynamic calls. Used in order to avoid redundance when calling GS Cloud Scripts. [REFACTORED]
    public void CallCloudCode (CloudCodeRequest request, Action<CloudCodeResult> resultCallback, Action<string, BackendErrorCode> errorCallback = null)
    {
        // Generic cloud script call: the script name becomes the event key, and every parameter is
        // sent as a string attribute. A null param map sends the event with no attributes.
        var cloudRequest = new LogEventRequest();

        cloudRequest.SetEventKey(request.scriptName);
        if (request.param != null)
        {
            foreach (KeyValuePair<string, string> entry in request.param)
            {
                cloudRequest.SetEventAttribute(entry.Key, entry.Value);
            }
        }
            
        cloudRequest.Send((response) =>
            {
                if (response.HasErrors)
                {
                    Debug.LogError("[SSLog] " + request.scriptName + " has failed. " + response.Errors.JSON.ToString());
                    // The global error listeners are notified before errorCallback, and they
                    // receive only the "error" string, not the full error JSON.
                    string errorMsg = response.Errors.BaseData.GetValueOrNull("error") as string;
                    if (s_errorMessageListeners != null)
                        s_errorMessageListeners(errorMsg);

                    if (errorCallback != null)
                    {
                        // The code stays S_OK unless the script's "result" object carries an
                        // errorCode. For example, result {"errorCode": 3} is cast to
                        // BackendErrorCode value 3, while a failure with no result gives S_OK.
                        BackendErrorCode errorCode = BackendErrorCode.S_OK;
                        if(response.ScriptData != null 
                            && response.ScriptData.BaseData != null
                            && response.ScriptData.BaseData.ContainsKey("result"))
                        {
                            GSData resultData = response.ScriptData.BaseData["result"] as GSData;
                            if(resultData.ContainsKey("errorCode"))
                            {
                                errorCode = (BackendErrorCode)resultData.GetInt("errorCode");
                            }
                        }
                        errorCallback (response.Errors.JSON.ToString(), errorCode);
                    }
                }
                else
                {
                    // response holds all of ScriptData, while result and rawResult are set only
                    // when "result" is a GSData object; otherwise they remain unset on the new
                    // object.
                    CloudCodeResult resultData = new CloudCodeResult ();

                    if (response.ScriptData != null)
                    {
                        resultData.response = response.ScriptData.BaseData;

                        if (response.ScriptData.BaseData.ContainsKey("result"))
                        {
                            GSData resultObject = response.ScriptData.BaseData["result"] as GSData;

                            if (resultObject != null)
                            {
                                resultData.result = resultObject.BaseData;
                                resultData.rawResult = resultObject.JSON;
                            }
                        }
                    }

                    // resultCallback is optional here, so a caller that needs only error handling
                    // may pass null.
                    if (resultCallback != null) {
                        resultCallback (resultData);
                    }
                }
            });
    }

    // Used by MiniClient
    public void PostHeartbeat (PostHeartbeatRequest request, Action resultCallback, Action<string> errorCallback = null)
    {
        // CC_Heartbeat carries no attributes; success only triggers the callback, and any error is
        // reported as the fixed text "error".
        var cloudRequest = new LogEventRequest();

        cloudRequest.SetEventKey("CC_Heartbeat");

        cloudRequest.Send((response) =>
            {
            
                if (response.HasErrors)
                {
                    if (errorCallback != null)
                        errorCallback ("error");
                }
                else
                {                        
                    resultCallback();
                }
            });
    }

    // set NuF stage number and result
    public void SendPlayerBehaviorData(PlayerBehaviorRequest request)
    {
        // Fire-and-forget analytics: at most one category is sent per call, chosen in this order:
        // stagesClicked nonzero, single-player matches, multiplayer matches, first buttons,
        // new-user-flow milestones, then money spent. For example, stagesClicked 3 together with
        // matchesPlayedSP 5 sends only stagesClicked. A request that matches no branch sends
        // nothing.
        var cloudRequest = new LogEventRequest();

        // set stages max number which player clicked
        if(request.stagesClicked != 0)
        {
            cloudRequest.SetEventKey("CC_SendPlayerBehaviorData")
            .SetEventAttribute("stagesClicked", request.stagesClicked);

            cloudRequest.Send((response) =>
            {
                if (!response.HasErrors)
                {
                    Debug.Log("Sending Player Behavior Data Sucessfull");
                }
                else
                {
                    Debug.Log("Sending Player Behavior Data Failed");
                }
            });    

        }
        // set matches played in SP and result
        else if(request.matchesPlayedSP > 0)
        {
            cloudRequest.SetEventKey("CC_SendPlayerBehaviorData")
            .SetEventAttribute("matchesPlayedSP", request.matchesPlayedSP)
            .SetEventAttribute("matchResult", request.matchResult);

            cloudRequest.Send((response) =>
            {
                if (!response.HasErrors)
                {
                    Debug.Log("Sending Player Behavior Data Sucessfull");
                }
                else
                {
                    Debug.Log("Sending Player Behavior Data Failed");
                }
            });   
        }
        // set matches played in MP and result
        else if(request.matchesPlayedMP > 0)
        {
            cloudRequest.SetEventKey("CC_SendPlayerBehaviorData")
            .SetEventAttribute("matchesPlayedMP", request.matchesPlayedMP)
            .SetEventAttribute("matchResult", request.matchResult);

            cloudRequest.Send((response) =>
            {
                if (!response.HasErrors)
                {
                    Debug.Log("Sending Player Behavior Data Sucessfull");
                }
                else
                {
                    Debug.Log("Sending Player Behavior Data Failed");
                }
            }); 
        }
        // sending first 6 buttons clicked
        else if(request.firstButtonsClicked != null)
        {
            cloudRequest.SetEventKey("CC_SendPlayerBehaviorData")
            .SetEventAttribute("firstButtonsClicked", request.firstButtonsClicked);

            cloudRequest.Send((response) =>
            {
                if (!response.HasErrors)
                {
                    Debug.Log("Sending Player Behavior Data Sucessfull");
                }
                else
                {
                    Debug.Log("Sending Player Behavior Data Failed");
                }
            });     
        }
        // sending NuF milestones - match result and step number
        else if (request.nufMatch > 0 || request.nufProgressStep > 0 || request.combinedNufStep > 0)
        {
            // Empty A/B groups are written back as "None" on the caller's own request object, so
            // the caller sees the changed value after the call.
            if (string.IsNullOrEmpty(request.abTestGroup))
            {
                // Default value
                request.abTestGroup = "None";
            }

            // All three flow counters travel together whichever one triggered the branch, and
            // combinedNufStep is sent as text.
            cloudRequest.SetEventKey("CC_SendPlayerBehaviorData")
            .SetEventAttribute("nufMatch", request.nufMatch)
            .SetEventAttribute("nufProgressStep", request.nufProgressStep)
            .SetEventAttribute("combinedNufStep", request.combinedNufStep.ToString())
            .SetEventAttribute("abTestGroup", request.abTestGroup);

            cloudRequest.Send((response) =>
            {
                if (!response.HasErrors)
                {
                    Debug.Log("Sending Nuf Player Behavior Data Sucessfull");
                }
                else
                {
                    Debug.Log("Sending Nuf Player Behavior Data Failed");
                }
            });              
        }
        else if(request.realMoneySpendInEuros > 0)
        {
            // The spend amount is sent as its ToString text rather than as a number.
            cloudRequest.SetEventKey("CC_SendPlayerBehaviorData")
            .SetEventAttribute("realMoneySpendInEuros", request.realMoneySpendInEuros.ToString());

            cloudRequest.Send((response) =>
            {
                if (!response.HasErrors)
                {
                    Debug.Log("Sending Player Behavior Data Sucessfull"); 
                }
                else
                {
                    Debug.Log("Sending Player Behavior Data Failed");
                }
            });  
        }
    }


}
