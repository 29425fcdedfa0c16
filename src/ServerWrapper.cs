/*
 * Offers a custom-ID login entry point taking a request, a result callback and an optional error
 * callback.
 */
using System;
using Stratosphere;
using GameSparks.Api.MessageTypes;
using GameSparks.Api.Responses;

public class ServerWrapper {
    public void LoginWithCustomID (LoginWithCustomIDRequest request, Action<LoginResult> resultCallback, Action<string> errorCallback = null) {
        return;
    }
}
