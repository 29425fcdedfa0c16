using System.Net.NetworkInformation;
using System;
using UnityEngine;
using System.Text.RegularExpressions;
using UnityEngine.SceneManagement;
using System.Security.Cryptography;
using UnityEngine.UI;

public class AlmeliaUtility
{
    /// <summary>
    /// Converts string ids like SC10020 to int.
    /// </summary>
    public static int ConvertToInt(string strID)
    {

        int iResult = 0;

        //remove non number characters
        string[] noLetters = Regex.Split(strID, @"[a-zA-Z_]");
        string s = string.Join(string.Empty, noLetters);

        try
        {
            iResult = Convert.ToInt32(s);
        }
        catch (Exception e)
        {
            LogUtil.Error("[SSLog] Exception:" + e.Message);
            iResult = 0;
        }

        return iResult;
    }

    public static string ConvertToLangID (int iLocalisationID)
    {
        string sLang = "EN";

        return sLang;
    }

    /// <summary>
    /// Takes the unique user ID and converts it to a hash. This
    /// function returns an int. On error it returns 0. It uses
    /// String.GetHashCode so crc32 implementations will return
    /// other values.
    /// </summary>
    public static int ConvertUIDToCRC32(string strUID)
    {
        if (strUID == null)
        {
            return 0;
        }

        return strUID.GetHashCode();
    }

    /// <summary>
    /// Usefull function to smooth a given position towards a target which can move, with constant or changing speed.
    /// </summary>
    /// <param name="pastPosition"></param>
    /// <param name="pastTargetPosition"></param>
    /// <param name="targetPosition"></param>
    /// <param name="speed">Represents a distance in time that it takes for mass to reach targetPosition.</param>
    /// <returns></returns>
    public static Vector3 SmoothApproach(Vector3 pastPosition, Vector3 pastTargetPosition, Vector3 targetPosition, float speed)
    {
        float t = Time.deltaTime * speed;
        if (t == 0f)
        {
            return pastPosition;
        }
        Vector3 v = (targetPosition - pastTargetPosition) / t;
        Vector3 f = pastPosition - pastTargetPosition + v;
        return targetPosition - v + f * Mathf.Exp(-t);
    }


    /// <summary>
    /// Open the maintenance popup and restart app on clicked
    /// </summary>
    public static void OpenMaintenancePopup()
    {
        if (UIManager.instance)
        {
            PopupData data = new PopupData();
            data.bCancel = false; //No cancal option
            data.bodyText = StringUtility.GetLocalizedString("MaintenanceMsg");
            data.headerText = StringUtility.GetLocalizedString("MaintenanceMsgHeader");

            data.callback = (bool ok) =>
            {
                if (ok)
                {
                    RestartApp();
                }
            };

            if (GlobalAppData.instance != null && GlobalAppData.instance.popupManagerInstance != null) {
                GlobalAppData.instance.popupManagerInstance.AddPopup (data);
            }
        }
    }

    /// <summary>
    /// Open the new version popup and open playstore on clicked
    /// </summary>
    public static void OpenUpdatePopup()
    {
        if (UIManager.instance)
        {
            PopupData data = new PopupData();
            data.bCancel = false; //No cancal option
            data.bodyText = StringUtility.GetLocalizedString("NewVersionMsg");
            data.headerText = StringUtility.GetLocalizedString("NewVersionMsgHeader");

            data.callback = (bool ok) =>
            {
                if (ok)
                {
                    Application.OpenURL("https://play.google.com/store/apps/details?id=com.MisaLio.Warzone");
                }
            };

            if (GlobalAppData.instance != null) {
                GlobalAppData.instance.ShowPopup(data);
            }
        }
    }

    /// <summary>
    /// Ensures that user profile data is up to date.
    /// 
    /// Usage:
    /// AlmeliaUtility.ReloadProfile(() => {
    ///     //DoSomething
    /// });
    /// </summary>
    /// <param name="callback">callback is invoked once the profile request has finished.</param>
    public static void ReloadProfile(Action callback)
    {
        GlobalAppData gApp = GlobalAppData.instance;
        BackendManager backendManagerInstance = gApp.GetBackendManager();

        backendManagerInstance.GetUserData((success, profile) =>
        {
            if (success)
            {
                gApp.playerProfile = profile;
                if (UIManager.instance)
                {
                    UIManager.instance.ReInitialiseDeckScreen(false);
                }
            }

            callback();   
        });
    }

    /// <summary>
    /// Reloads hard and soft currencies from backend and updates header and profile.
    /// </summary>
    public static void ReloadCurrencies()
    {
        GlobalAppData gApp = GlobalAppData.instance;
        BackendManager backendManagerInstance = gApp.GetBackendManager();
        ProfileData profile = gApp.playerProfile;

        backendManagerInstance.GetCurrencies((success, currencies) =>
        {
            if (success)
            {
                UIManager uiManager = UIManager.instance;

                // Hard currency
                if ((int)profile.hardCurrency != currencies.hc)
                {
                    var difference = (currencies.hc - (int)profile.hardCurrency);
                    profile.hardCurrency = (SecuredInt)currencies.hc;

                    if (uiManager)
                    {
                        uiManager.UpdateHeaderHC(difference);
                    }
                }

                // Soft currency
                if ((int)profile.softCurrency != currencies.sc)
                {
                    var difference = (currencies.sc - (int)profile.softCurrency);
                    profile.softCurrency = (SecuredInt)currencies.sc;

                    if (uiManager)
                    {
                        uiManager.UpdateHeaderSC(difference);
                    }
                }
            }
        });
    }

    public static void RestartApp()
    {
        UnityEngine.SceneManagement.Scene s = SceneManager.GetSceneByName("IntroScene");
        CleanupObjectWithName("GlobalAppData");
        CleanupObjectWithName("BackendManager");
        CleanupObjectWithName("OneSignal");
        CleanupObjectWithName("UniAndroidPermission");
        CleanupObjectWithName("AssetBundleManager");
        SceneManager.LoadSceneAsync(0);
    }

    public static void ReloadCurrentScene()
    {
        SceneManager.LoadSceneAsync(SceneManager.GetActiveScene().buildIndex);
    }

    private static void CleanupObjectWithName(string name)
    {
        GameObject obj = GameObject.Find(name);
        if (obj)
        {
            UnityEngine.Object.Destroy(obj);
        }
    }

    private static void CleanupObject<T>() where T:UnityEngine.Object
    {
        var obj = UnityEngine.Object.FindObjectOfType<T>();
        if (obj)
        {
            UnityEngine.Object.DestroyObject(obj);
        }
    }

    public static string GetMatchmakingVersionAsString()
    {
        string platform = string.Empty;

#if UNITY_EDITOR
        platform = UnityEditor.EditorUserBuildSettings.activeBuildTarget.ToString();
#elif UNITY_ANDROID
        platform = "Android";
#elif UNITY_IOS
        platform = "iOS";
#endif

        if (platform == string.Empty)
        {
            Debug.LogError("GameVersion: Couldn't get platform! Using predefined GameVersion.");
            return GameVersion.ClientGameVersion.ToString();
        }

        versionConfig matchmakingVersion = FindMatchmakingVersionForPlatform(platform);

        if (matchmakingVersion == null)
        {
            Debug.LogError("GameVersion: Couldn't find matchmaking version for platform. Using game version instead.");
            return GameVersion.ClientGameVersion.ToString();
        }

        string result = matchmakingVersion.matchmakingVersion;
        result += matchmakingVersion.allowMultiplatformMatchmaking
            ? string.Empty
            : "_" + platform;

        return result;
    }

    private static versionConfig FindMatchmakingVersionForPlatform(string platformName)
    {
        return GlobalAppData.instance.versionConfig
            .Find(x => x.platform == platformName && GameVersion.CompareTo(x.version) == 0);
    }
}
