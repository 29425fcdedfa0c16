// Stand-in for the GameSparks SDK (outside library): the request builders, responses and messages that
// the game uses. Each request is its JSON ("@class" and the fields its setters fill).
using System;
using System.Collections.Generic;
using GameSparks.Api.Messages;
using GameSparks.Api.Responses;
using GameSparks.Core;

namespace GameSparks.Api.Requests
{
    public class LogEventRequest : GSTypedRequest<LogEventRequest, LogEventResponse>
    {
        public LogEventRequest() : base(".LogEventRequest")
        {
        }

        public LogEventRequest SetEventKey(string eventKey)
        {
            return Set("eventKey", eventKey);
        }

        public LogEventRequest SetEventAttribute(string key, string value)
        {
            return Set(key, value);
        }

        public LogEventRequest SetEventAttribute(string key, long value)
        {
            return Set(key, value);
        }

        public LogEventRequest SetEventAttribute(string key, GSData value)
        {
            return Set(key, value);
        }

        public LogEventRequest SetEventAttribute(string key, IList<string> value)
        {
            return Set(key, value);
        }
    }

    public class DeviceAuthenticationRequest : GSTypedRequest<DeviceAuthenticationRequest, AuthenticationResponse>
    {
        /// <summary>Starts with a freshly made device id, as the SDK does for a device it has not seen.</summary>
        public DeviceAuthenticationRequest() : base(".DeviceAuthenticationRequest")
        {
            JSONData["deviceId"] = Guid.NewGuid().ToString("N");
            JSONData["deviceOS"] = "ANDROID";
        }
    }

    public class AccountDetailsRequest : GSTypedRequest<AccountDetailsRequest, AccountDetailsResponse>
    {
        public AccountDetailsRequest() : base(".AccountDetailsRequest")
        {
        }
    }

    public class ChangeUserDetailsRequest : GSTypedRequest<ChangeUserDetailsRequest, ChangeUserDetailsResponse>
    {
        public ChangeUserDetailsRequest() : base(".ChangeUserDetailsRequest")
        {
        }

        public ChangeUserDetailsRequest SetUserName(string userName)
        {
            return Set("userName", userName);
        }

        public ChangeUserDetailsRequest SetNewPassword(string newPassword)
        {
            return Set("newPassword", newPassword);
        }
    }

    public class FacebookConnectRequest : GSTypedRequest<FacebookConnectRequest, AuthenticationResponse>
    {
        public FacebookConnectRequest() : base(".FacebookConnectRequest")
        {
        }

        public FacebookConnectRequest SetAccessToken(string accessToken)
        {
            return Set("accessToken", accessToken);
        }

        public FacebookConnectRequest SetDoNotLinkToCurrentPlayer(bool value)
        {
            return Set("doNotLinkToCurrentPlayer", value);
        }

        public FacebookConnectRequest SetSwitchIfPossible(bool value)
        {
            return Set("switchIfPossible", value);
        }
    }

    public class GooglePlayConnectRequest : GSTypedRequest<GooglePlayConnectRequest, AuthenticationResponse>
    {
        public GooglePlayConnectRequest() : base(".GooglePlayConnectRequest")
        {
        }

        public GooglePlayConnectRequest SetCode(string code)
        {
            return Set("code", code);
        }

        public GooglePlayConnectRequest SetDisplayName(string displayName)
        {
            return Set("displayName", displayName);
        }

        public GooglePlayConnectRequest SetErrorOnSwitch(bool value)
        {
            return Set("errorOnSwitch", value);
        }

        public GooglePlayConnectRequest SetGooglePlusScope(bool value)
        {
            return Set("googlePlusScope", value);
        }

        public GooglePlayConnectRequest SetProfileScope(bool value)
        {
            return Set("profileScope", value);
        }

        public GooglePlayConnectRequest SetRedirectUri(string redirectUri)
        {
            return Set("redirectUri", redirectUri);
        }

        public GooglePlayConnectRequest SetSwitchIfPossible(bool value)
        {
            return Set("switchIfPossible", value);
        }
    }

    public class SocialDisconnectRequest : GSTypedRequest<SocialDisconnectRequest, SocialDisconnectResponse>
    {
        public SocialDisconnectRequest() : base(".SocialDisconnectRequest")
        {
        }

        public SocialDisconnectRequest SetSystemId(string systemId)
        {
            return Set("systemId", systemId);
        }
    }

    public class GooglePlayBuyGoodsRequest : GSTypedRequest<GooglePlayBuyGoodsRequest, BuyVirtualGoodResponse>
    {
        public GooglePlayBuyGoodsRequest() : base(".GooglePlayBuyGoodsRequest")
        {
        }

        public GooglePlayBuyGoodsRequest SetSignature(string signature)
        {
            return Set("signature", signature);
        }

        public GooglePlayBuyGoodsRequest SetSignedData(string signedData)
        {
            return Set("signedData", signedData);
        }
    }

    public class IOSBuyGoodsRequest : GSTypedRequest<IOSBuyGoodsRequest, BuyVirtualGoodResponse>
    {
        public IOSBuyGoodsRequest() : base(".IOSBuyGoodsRequest")
        {
        }

        public IOSBuyGoodsRequest SetReceipt(string receipt)
        {
            return Set("receipt", receipt);
        }

        public IOSBuyGoodsRequest SetSandbox(bool sandbox)
        {
            return Set("sandbox", sandbox);
        }
    }
}

namespace GameSparks.Api.Responses
{
    public class LogEventResponse : GSTypedResponse
    {
    }

    public class ChangeUserDetailsResponse : GSTypedResponse
    {
    }

    public class SocialDisconnectResponse : GSTypedResponse
    {
    }

    public class AuthenticationResponse : GSTypedResponse
    {
        public string AuthToken
        {
            get { return response.GetString("authToken"); }
        }

        public bool? NewPlayer
        {
            get { return response.Get("newPlayer") as bool?; }
        }

        public string UserId
        {
            get { return response.GetString("userId"); }
        }
    }

    public class AccountDetailsResponse : GSTypedResponse
    {
        public long? Currency1
        {
            get { return GetLong("currency1"); }
        }

        public long? Currency2
        {
            get { return GetLong("currency2"); }
        }

        public long? Currency3
        {
            get { return GetLong("currency3"); }
        }

        public GSData ExternalIds
        {
            get { return response.GetGSData("externalIds"); }
        }

        public string UserId
        {
            get { return response.GetString("userId"); }
        }
    }

    public class BuyVirtualGoodResponse : GSTypedResponse
    {
        public long? CurrencyConsumed
        {
            get { return GetLong("currencyConsumed"); }
        }

        public List<string> TransactionIds
        {
            get
            {
                List<object> ids = response.Get("transactionIds") as List<object>;
                return ids == null ? null : ids.ConvertAll(id => id as string);
            }
        }
    }
}

namespace GameSparks.Api.Messages
{
    public class ScriptMessage : GSMessage
    {
        public static Action<ScriptMessage> Listener;

        public GSData Data
        {
            get { return message.GetGSData("data"); }
        }
    }

    public class TeamChatMessage : GSMessage
    {
        public static Action<TeamChatMessage> Listener;

        public string ChatMessageId
        {
            get { return message.GetString("chatMessageId"); }
        }

        public string Message
        {
            get { return message.GetString("message"); }
        }

        public string Who
        {
            get { return message.GetString("who"); }
        }
    }

    /// <summary>Hands a message from the service to the listeners of its "@class".</summary>
    internal static class GSMessageDispatch
    {
        internal static void Deliver(GSData message)
        {
            string messageClass = message.GetString("@class");
            // Only script and team chat messages reach a listener here, and a message of any other
            // "@class", or one whose listener is unset, is dropped; the SDK has listeners for many
            // more message classes.
            if (messageClass == ".ScriptMessage" && ScriptMessage.Listener != null)
            {
                ScriptMessage.Listener(new ScriptMessage { message = message });
            }
            else if (messageClass == ".TeamChatMessage" && TeamChatMessage.Listener != null)
            {
                TeamChatMessage.Listener(new TeamChatMessage { message = message });
            }
        }
    }
}
