/*
 * Shows lucky box rewards by additively loading a dedicated scene, passing box data to its
 * LuckyBoxLootDisplayHandler, and unloading the scene when the display ends. In the multiplayer
 * path, the backend is asked to collect a box, a coin box is opened, the profile and box status
 * are refreshed, and the result is displayed before the status is fetched again. The hide/show UI
 * delegates and the end callback are stored on the single instance: they are set before a display
 * and cleared by EndOfLuckyBox. Starting a second display before the first ends therefore replaces
 * them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Warzone.Systems;


public class LuckyBoxProvider : MonoBehaviour
{
    const string LUCKY_BOX_SCENE_NAME = "LuckyBoxScene";
    int LuckyBoxSceneId;

    [SerializeField]
    private LuckyBoxLootDisplayHandler LuckyBoxDisplayHandler;

    Action luckyBoxCallback;

    public static LuckyBoxProvider Instance { get; internal set; }
    public Action HideUIDelegate;
    public Action ShowUIDelegate;

    /// <summary>
    /// Keeps the first instance as Instance; any later copy destroys its own GameObject.
    /// </summary>
    void Awake()
    {
        if (Instance == null)
            Instance = this;
        else
            Destroy(gameObject);
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// The outer done flag is needed because the check callback may start a display coroutine that
    /// finishes later. It becomes true either at once when there is no box, or only when
    /// EndOfLuckyBox runs the display's end callback. The status refresh therefore waits until the
    /// player has closed the box.
    /// </summary>
    public IEnumerator StartMultiplayerLuckyBoxCheck(int enemyWinStreakLength, Action hideUIDelegate, Action showUIDelegate)
    {
        bool done = false;
        HideUIDelegate = hideUIDelegate;
        ShowUIDelegate = showUIDelegate;

        yield return StartCoroutine(CheckForMPLuckyBox(enemyWinStreakLength, (luckyBoxInfo box) =>
        {
            if (box != null)
            {
                StartCoroutine(ShowLuckyBox(box, () =>
                    {
                        LuckyBoxItemDisplayCallback();
                        done = true;
                    }));
            }
            else
            {
                done = true;
            }
        }));

        yield return new WaitUntil(() => done == true);

        yield return StartCoroutine(GetLuckyBoxStatus());
    }

    /// <summary>
    /// Asks the backend only when the debug match reward list has entries; otherwise the callback
    /// gets null right away. Only a CoinBox result is opened. Every other outcome, including
    /// errors, reports null, and the loop yields frames until a backend callback sets done.
    /// </summary>
    IEnumerator CheckForMPLuckyBox(int enemyWinStreakLength, Action<luckyBoxInfo> callback)
    {
        var gApp = GlobalAppData.instance;
        bool done = false;

        if (gApp.DEBUG_ListMatchReward.Count > 0)
        {
            _ = gApp.DEBUG_ListMatchReward[0];
            _ = gApp.luckyBoxStatus.GetAvailableLootBoxAmount();
            BackendManager.Instance.CollectMultiplayerLuckyBox(1, enemyWinStreakLength, (collectResult) =>
            {


                if (collectResult != null
                    && collectResult.BoxItem != null)
                {
                    var box = collectResult.BoxItem;
                    var lootBoxId = box.boxID;
                    if (collectResult.Type == CollectLuckyBoxResultData.RewardType.CoinBox)
                    {

                        // Opened as a Loot slot with zero soft and hard currency cost, so no
                        // transaction is sent for it.
                        OpenLuckyBox(BackendManager.Instance, LuckyBox.SlotType.Loot, lootBoxId, 0, 0, callback);

                    }
                    else
                    {
                        callback(null);
                    }
                }
                else
                {
                    callback(null);
                }
                done = true;
            }, errorMsg =>
            {
                Debug.LogError($"LuckyBoxProvider: Opening lucky box encountered an error: {errorMsg}");
                callback(null);
                done = true;
            });
        }
        else
        {
            callback(null);
            done = true;
        }

        while (!done)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Starts from the empty box template and shows hard currency only, with no end callback. Only
    /// the UI delegates run when the display closes.
    /// </summary>
    public void ShowHardCurrencyBoxAsync(int rewardAmount, Action hideUI, Action showUI)
    {
        var emptyBoxInfo = GetEmptyBoxInfo();
        emptyBoxInfo.luckyBoxName = "credit_box";
        emptyBoxInfo.hc = rewardAmount;

        HideUIDelegate = hideUI;
        ShowUIDelegate = showUI;

        ShowLuckyBoxAsync(emptyBoxInfo, null);
    }

    public IEnumerator GetLuckyBoxStatus()
    {
        var server = GlobalAppData.instance.GetBackendManager();
        bool done = false;
        // A null result leaves the previously stored lucky box status unchanged, but done is still
        // set so the coroutine ends.
        server.GetLuckyBoxStatus((result) =>
        {
            if (result != null)
            {
                GlobalAppData.instance.luckyBoxStatus = result;
            }
            done = true;
        });
        yield return new WaitUntil(() => done == true);
    }

    /// <summary>
    /// Chains four backend steps: open, then log analytics, then refresh the profile, then refresh
    /// box status. The callback receives the opened box data only after all of them. It still fires
    /// if the profile or status refresh fails, and it receives null only when opening fails.
    /// boxSlot is passed through unchanged, with -1 as its default.
    /// </summary>
    public void OpenLuckyBox(BackendManager server, LuckyBox.SlotType slotType, string boxID, int costSC, int costHC, Action<luckyBoxInfo> callback, int boxSlot = -1)
    {
        server.OpenLuckyBox(slotType, boxID, costSC, costHC, (OpenLuckyBoxResultData openResult) =>
        {
            if (openResult == null)
            {
                Debug.LogError("[SSLog] OpenLuckyBox has failed.");
                callback(null);
                return;
            }
            var lbData = OpenLuckyBoxResultData.GetLuckyBoxInfo(openResult, boxID);
            // Analytics failures are caught and logged so they cannot stop the currency and status
            // refresh that follows.
            try
            {
                AlmeliaDDNAManager.PostOpenChestEvent(costSC, costHC, lbData);
            }
            catch (Exception e)
            {
                Debug.LogErrorFormat("[SSLog] AlmeliaDDNAManager.PostOpenChestEvent failed.{0}", e.Message);
            }
            if (costHC > 0)
            {
                BackendManager.Instance.SendTransactionData("hc", costHC, "rushed " + boxID);
            }
            // update currency in GlobalAppData
            server.GetUserData((bool success, ProfileData profile) =>
            {
                var gApp = GlobalAppData.instance;
                if (success)
                {
                    gApp.playerProfile = profile;
                }
                // update lucky Box Status
                gApp.RequestLuckyBoxStatusData((successLuckyBox, lbStatus) =>
                {
                    callback(lbData);
                });

            });
        }, boxSlot);
    }

    /// <summary>
    /// Wraps a single card reward in a Predefined box named reward_box, carrying the reward's item
    /// id and amount.
    /// </summary>
    public void ShowBoxWithCards(rewardData cardReward, Action luckBoxDisplayCallback)
    {
        luckyBoxInfo rewardLuckyBoxInfo = new luckyBoxInfo();
        luckyBoxCardInfo card = new luckyBoxCardInfo();
        card.id = cardReward.itemID;
        card.amount = cardReward.amount;
        rewardLuckyBoxInfo.cards = new luckyBoxCardInfo[] { card };
        rewardLuckyBoxInfo.slotType = LuckyBox.SlotType.Predefined;
        rewardLuckyBoxInfo.luckyBoxName = "reward_box";

        ShowLuckyBoxAsync(rewardLuckyBoxInfo, luckBoxDisplayCallback);
    }

    public void ShowLuckyBoxAsync(luckyBoxInfo data, Action luckBoxDisplayCallback)
    {
        StartCoroutine(ShowLuckyBox(data, luckBoxDisplayCallback));
    }

    /// <summary>
    /// The callback is stored before the scene loads so EndOfLuckyBox can run it later. The handler
    /// is activated only after GetLuckyBoxInstance has had a chance to replace it with the one from
    /// the loaded scene.
    /// </summary>
    public IEnumerator ShowLuckyBox(luckyBoxInfo luckyBox, Action callback)
    {
        luckyBoxCallback = callback;
        
        yield return GetLuckyBoxInstance();

        HideFloatyElements();

        LuckyBoxDisplayHandler.gameObject.SetActive(true);
        LuckyBoxDisplayHandler.Initialise(luckyBox, EndOfLuckyBox);

        yield return null;
    }

    void HideFloatyElements()
    {
        MessengerHub.Instance.ShoutMessage(MessageType.HideFloatyCurrencyIcon);
    }

    /// <summary>
    /// HideUIDelegate runs only after the scene has finished loading. If several root objects carry
    /// a handler, the last one scanned is kept. If none is found, the field keeps its previous
    /// value, and an error is logged only when that value is null.
    /// </summary>
    public IEnumerator GetLuckyBoxInstance()
    {
        yield return SceneManager.LoadSceneAsync(LUCKY_BOX_SCENE_NAME, LoadSceneMode.Additive);
        if (HideUIDelegate != null)
            HideUIDelegate();

        var luckyBoxScene = SceneManager.GetSceneByName(LUCKY_BOX_SCENE_NAME);
        var rootObjects = luckyBoxScene.GetRootGameObjects();
        foreach (var gObject in rootObjects)
        {
            var lootDispHandler = gObject.GetComponent<LuckyBoxLootDisplayHandler>();
            if(lootDispHandler != null)
            {
                LuckyBoxDisplayHandler = lootDispHandler;
            }
        }
        if(LuckyBoxDisplayHandler == null)
        {
            Debug.LogError($"LuckyBoxProvider: unable to find LuckyBox Handler in loaded provided scene: {LUCKY_BOX_SCENE_NAME}");
        }
    }

    /// <summary>
    /// Runs when the handler reports the display is over. It deactivates the handler, invokes and
    /// clears the end callback, restores the UI, clears both delegates and starts unloading the
    /// scene, so the next display begins from clean state.
    /// </summary>
    void EndOfLuckyBox()
    {
        LuckyBoxDisplayHandler.gameObject.SetActive(false);
        if (luckyBoxCallback != null)
            luckyBoxCallback();
        luckyBoxCallback = null;

        if (ShowUIDelegate != null)
            ShowUIDelegate();
        HideUIDelegate = null;
        ShowUIDelegate = null;
        SceneManager.UnloadSceneAsync(LUCKY_BOX_SCENE_NAME);
    }

    void LuckyBoxItemDisplayCallback()
    {
        Debug.Log("END OF LUCKY BOX DISPLAY");
    }

    /// <summary>
    /// Builds a Loot coin box holding only soft currency; for example, an amount of 250 gives sc
    /// 250, hc 0 and no cards.
    /// </summary>
    public static luckyBoxInfo GetCoinBoxWithAmount(int amount)
    {
        luckyBoxInfo coinBoxInfo = new luckyBoxInfo()
        {
            sc = amount,
            hc = 0,
            luckyBoxName = "coin_box",
            luckyBoxID = "lbi_10_1",
            cards = new luckyBoxCardInfo[0],
            slotType = LuckyBox.SlotType.Loot
        };
        return coinBoxInfo;
    }

    /// <summary>
    /// A zero-value template that callers fill in afterwards, as ShowHardCurrencyBoxAsync does with
    /// the name and hc.
    /// </summary>
    public static luckyBoxInfo GetEmptyBoxInfo()
    {
        luckyBoxInfo emptyBoxInfo = new luckyBoxInfo()
        {
            sc = 0,
            hc = 0,
            luckyBoxName = "reward_box",
            luckyBoxID = "lbi_11_1",
            cards = new luckyBoxCardInfo[0],
            slotType = LuckyBox.SlotType.Loot
        };
        return emptyBoxInfo;
    }
}
