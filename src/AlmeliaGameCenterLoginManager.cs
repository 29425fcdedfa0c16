using System;
using Stratosphere;

public class AlmeliaGameCenterLoginManager {
    public static bool IsConnected () {
        return GlobalAppData.instance.playerProfile.isSocialAccount;
    }

    /// <summary>
    /// Only the device-login mismatch path invokes the callback; otherwise it returns without
    /// calling it.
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
    }

    public static void Disconnect (Action<bool> callback) {
        BackendManager.Instance.SocialDisconnect (SocialServiceType.GameCenter, callback);
    }
}
