using System;
using Stratosphere;

public class AlmeliaGameCenterLoginManager {
    public static bool IsConnected () {
        return GlobalAppData.instance.playerProfile.isSocialAccount;
    }

    /// <summary>
    /// Unless forced, a device-login session is refused with E_MethodMismatch; a sign-in while the
    /// platform's social user (Game Center) is not signed in is refused with E_SigninFailed.
    /// </summary>
    public static void Login (bool bForce, bool bSwitch, Action<LoginResult> callback) {
        var dummy = new LoginResult();

        if (!bForce && BackendManager.CurrentLoginMethod == LoginMethodType.Device)
        {
            dummy.success = false;
            dummy.errorType = LoginErrorType.E_MethodMismatch;
            callback(dummy);
            return;
        }
        if (!UnityEngine.Social.localUser.authenticated)
        {
            dummy.success = false;
            dummy.errorType = LoginErrorType.E_SigninFailed;
            callback(dummy);
        }
    }

    public static void Disconnect (Action<bool> callback) {
        BackendManager.Instance.SocialDisconnect (SocialServiceType.GameCenter, callback);
    }
}
