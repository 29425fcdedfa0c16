/*
 * Drives the free chest and battle chest area of a hub screen from the cached LuckyBoxStatus.
 * Initialise draws the battle chests once and starts a once-per-second refresh of the free-chest
 * countdown and the daily reset timer. When the remaining-day hour jumps upward (the day rolled
 * over), a static event tells every subscribed instance to refetch the status. A click locks out
 * further clicks with bAsyncOpInProgress and opens the box through LuckyBoxProvider. It then
 * reloads the user profile, clears the lock and re-runs Initialise.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class LootCrateDisplayHandler : MonoBehaviour
{
    LuckyBox.LuckyBoxStatus chestData;

    [SerializeField] Text freeChestTimeRemainingTF;
    [SerializeField] Button freeChestButton;
    [SerializeField] GameObject freeChestAnim;
    [SerializeField] GameObject freeBoxAmountDisplay;
    [SerializeField] GameObject freeBoxReadyIcon;
    [SerializeField] LocalisationEntry freeChestLocalisationEntry;

    /// <summary>
    /// Static, so one rollover reloads every live instance. Each instance must unsubscribe in
    /// OnDestroy.
    /// </summary>
    public static event Action OnReloadBattleBox = delegate { };

    [SerializeField] Image[] battleChestCounterRings;
    [SerializeField] Button battleChestButton;
    [SerializeField] GameObject[] battlePointsIcons;
    [SerializeField] Animator[] readyAnimators;
    [SerializeField] Image[] battleBoxReadyIcons;
    [SerializeField] Image[] battleBoxTakenIcons;
    [SerializeField] GameObject[] battleBoxCollectable;
    [SerializeField] GameObject battleBoxCollectableHighlight;

    int battleBoxesCollected;

    [SerializeField] GameObject[] battleBoxHighlights;

    [SerializeField] Text battleChestResetTimerTF;

    /// <summary>
    /// Set to 1 between a free-box click and the profile reload, so the UI shows one fewer free box
    /// before the server status catches up.
    /// </summary>
    int recentlyPickedFreebox = 0;

    /// <summary>
    /// Holds the previous reading of GetRemainingDayTimeHour. Starting at 24 means the first tick
    /// triggers a reload only if the reading is above 24.
    /// </summary>
    int lastRemainingDayTimeHour = 24;

    bool bAsyncOpInProgress;

    public void Initialise()
    {
        // Clears any earlier repeating refresh before ChestDataCallback starts a new one.
        CancelInvoke();
        ChestDataCallback(true, GlobalAppData.instance.luckyBoxStatus);

        // Removing before adding keeps a single subscription when Initialise runs more than once.
        OnReloadBattleBox -= ReloadBattleBox;
        OnReloadBattleBox += ReloadBattleBox;
    }

    void ChestDataCallback(bool bSuccess, LuckyBox.LuckyBoxStatus chestData)
    {
        // A destroyed freeChestAnim compares equal to null through Unity's overloaded ==, so the
        // UI is left alone.
        if (freeChestAnim == null)
        {
            // Probably player has changed hub tab to shop tab, so we shouldn't update UI
            return;
        }

        if (bSuccess)
        {
            if (chestData == null)
            {
                Debug.LogError("[SSLog] chestData is null with a strange reason.");
                return;
            }

            this.chestData = chestData;

            // Refreshes the free chest and the daily timer immediately and then every second.
            InvokeRepeating("UpdateChestDisplayElements", 0f, 1);

            UpdateBattleChestDisplay(chestData);
        }
        else
        {
        }
    }
    
    void UpdateChestDisplayElements()
    {
        bool bFreeChest = UpdateFreeChestDisplay();

        if (battleChestResetTimerTF != null)
        {
            UpdateBattleBoxTimer();
        }
    }

    /// <summary>
    /// Returns true while the player waits for the next free box and false when a box is available
    /// or there is no data. For example, 2 available with 1 just picked leaves 1: the button is
    /// enabled and the amount badge stays hidden, because the badge shows only above 1.
    /// </summary>
    bool UpdateFreeChestDisplay()
    {
        if (this == null || chestData == null)
        {
            return false;
        }

        int freeBoxRemain = chestData.GetAvailableFreeBoxAmount() - recentlyPickedFreebox;
        if (freeBoxRemain > 0)
        {
            freeChestButton.interactable = true;
            freeChestTimeRemainingTF.text = freeChestLocalisationEntry.localisedString;
            freeChestAnim.gameObject.SetActive(true);
            freeBoxAmountDisplay.SetActive(freeBoxRemain > 1);
            freeBoxReadyIcon.SetActive(true);
            return false;
        }
        else
        {
            freeChestButton.interactable = false;

            // Get server time but ignore loss of time while app is stopped.
            // Because next request will immediately correct it.
            int nextFreeboxTimeRemain = chestData.GetRemainingTimeForNextFreeBox();
            TimeSpan Duration = TimeSpan.FromSeconds(nextFreeboxTimeRemain);
            string timeString = TimeHelper.GetFormattedTimeRemaining(Duration);
            freeChestTimeRemainingTF.text = timeString;

            freeChestAnim.gameObject.SetActive(false);
            freeBoxReadyIcon.SetActive(false);
            return true;
        }
    }

    void UpdateBattleBoxTimer()
    {
        int currentHour = GlobalAppData.instance.GetRemainingDayTimeHour();

        // The remaining-day hour counts down, so a rise such as 0 to 23 marks a new day.
        if (currentHour > lastRemainingDayTimeHour)
        {
            Debug.Log("[SSLog] Reload battle box");
            OnReloadBattleBox();
        }

        lastRemainingDayTimeHour = currentHour;

        // Get server time but ignore loss of time while app is stopped.
        // Because next request will immediately correct it.
        battleChestResetTimerTF.text = GlobalAppData.instance.GetRemainingDayTimeString();
    }

    void UpdateBattleChestDisplay(LuckyBox.LuckyBoxStatus chestData)
    {
        if (chestData == null)
        {
            return;
        }

        // Each battle box needs 5 gauge points. The next box, at index battleBoxesCollected,
        // becomes claimable when the gauge reaches 5 × (collected + 1).
        int cardGauge = chestData.GetBattleBoxGauge();
        battleBoxesCollected = chestData.battleBoxOpenCount;
        int boxReadyPoint = 5 * (battleBoxesCollected + 1);

        for (int i = 0; i < battleChestCounterRings.Length; i++)
        {
            // Ring i covers points 5i to 5i+5. With a gauge of 7, ring 0 gets 1.4, ring 1 gets 0.4
            // and ring 2 gets -0.6. Image.fillAmount clamps these to 1, 0.4 and 0.
            battleChestCounterRings[i].fillAmount = (float)(cardGauge * 1f - (i * 5)) / 5;
        }

        for (int k = 0; k < battleBoxReadyIcons.Length; k++)
        {
            // Icon k shows as ready when its 5 × (k+1) threshold is met and box k is not yet
            // taken. readyAnimators is indexed in parallel with battleBoxReadyIcons.
            battleBoxReadyIcons[k].gameObject.SetActive(cardGauge >= (k + 1) * 5 && battleBoxesCollected <= k ? true : false);

            readyAnimators[k].SetBool("ready", cardGauge >= (k + 1) * 5 && battleBoxesCollected <= k ? true : false);
        }

        for (int j = 0; j < battleBoxTakenIcons.Length; j++)
        {
            // Boxes with an index below the collected count show as taken, and the rest show their
            // points icon. battlePointsIcons runs in parallel with battleBoxTakenIcons.
            battleBoxTakenIcons[j].gameObject.SetActive(j < battleBoxesCollected);
            battlePointsIcons[j].SetActive(j >= battleBoxesCollected);
        }

        battleChestButton.interactable = cardGauge >= boxReadyPoint;

        foreach(GameObject go in battleBoxHighlights)
        {
            go.SetActive(false);
        }

        // Only the next box is highlighted, so a collected count of 3 or more leaves every
        // highlight off.
        if(battleBoxesCollected < 3)
        {
            battleBoxHighlights[battleBoxesCollected].SetActive(true);
        }

        for (int k = 0; k < battleBoxCollectable.Length; k++)
        {
            battleBoxCollectable[k].SetActive(false);
        }

        battleBoxCollectableHighlight.SetActive(false);

        // For example, collected 1 and gauge 10 meets 10, so battleBoxCollectable[1] and the
        // shared highlight turn on.
        if(cardGauge >= (battleBoxesCollected + 1) * 5)
        {
            battleBoxCollectable[battleBoxesCollected].SetActive(true);
            battleBoxCollectableHighlight.SetActive(true);
        }
    }

    public void OnBattleChestClick()
    {
        // The flag stays set until BattleChestCallback's profile reload returns.
        if (bAsyncOpInProgress)
        {
            // Prevent spam
            return;
        }

        bAsyncOpInProgress = true;
        battleChestButton.interactable = false;
        UIManager.instance.ScreenClickedAnalytics("BBox");

        // Every time opening Battle Box, it needs to send tag only for amount stacked
        string boxId = "battleBox" + battleBoxesCollected.ToString();
        rewardData selectedbox = (rewardData)GlobalAppData.instance.rewardDictionary[boxId];
        string gsBoxTag = selectedbox.itemID;

        if (selectedbox.useArenaLevel)
        {
            gsBoxTag += GlobalAppData.instance.getArenaLevel();
        }

        openBattleBox(gsBoxTag);
    }

    void openBattleBox(string battleBoxID)
    {
        OpenLuckyBox(LuckyBox.SlotType.Battle, battleBoxID, 0, 0, BattleChestCallback);
        UIManager.instance.ScreenClickedAnalytics("BBox");
    }

    void BattleChestCallback()
    {
        GlobalAppData.instance.GetBackendManager().GetUserData(delegate (bool success, ProfileData profile)
        {
            // The lock is cleared whether or not the profile load succeeds. The UI is refreshed
            // only on success.
            bAsyncOpInProgress = false;

            if (success)
            {
                GlobalAppData.instance.playerProfile = profile;
                UIManager.instance.RefreshHeader();
                UIManager.instance.ReInitialiseDeckScreen(false);
                // Re-running Initialise redraws from GlobalAppData.luckyBoxStatus and restarts the
                // timers.
                this.Initialise();
            }
        });
    }

    public void OnFreeChestClick()
    {
        if (bAsyncOpInProgress)
        {
            // Prevent spam
            return;
        }

        bAsyncOpInProgress = true;
        freeChestButton.interactable = false;

        // The free box tag is built from a fixed prefix and the current arena level.
        recentlyPickedFreebox = 1;

        string gsBoxTag = "lbi_01_" + GlobalAppData.instance.getArenaLevel();
        OpenLuckyBox(LuckyBox.SlotType.Free, gsBoxTag, 0, 0, FreeChestCallback);

        UIManager.instance.ScreenClickedAnalytics("FREE");
    }

    /// <summary>
    /// Turns off UI interaction, lets LuckyBoxProvider hide and show the camera around its
    /// presentation, and requests the box. Both the shown and the null-result paths call the
    /// callback and turn interaction back on, so the click lock is always released.
    /// </summary>
    void OpenLuckyBox(LuckyBox.SlotType type, string id, int costSC, int costHC, Action callback)
    {
        var bm = GlobalAppData.instance.GetBackendManager();
        var uiManager = UIManager.instance;

        // clean up wrappers & button highlights
        UIManager.instance.SetUIInteractionState(false, true);

        LuckyBoxProvider.Instance.HideUIDelegate = () => { UIManager.instance.SetCameraActivationState(false); };
        LuckyBoxProvider.Instance.ShowUIDelegate = () => { UIManager.instance.SetCameraActivationState(true); };
        LuckyBoxProvider.Instance.OpenLuckyBox(bm, type, id, costSC, costHC, (luckyBoxInfo boxData) =>
        {
            if (boxData != null)
            {
                LuckyBoxProvider.Instance.ShowLuckyBoxAsync(boxData, () =>
                {
                    if (callback != null)
                    {
                        callback();
                    }

                    UIManager.instance.SetUIInteractionState(true, true);
                });
            }
            else
            {
                if (callback != null)
                {
                    callback();
                }

                UIManager.instance.SetUIInteractionState(true, true);
            }
        }, -1);
    }

    void FreeChestCallback()
    {
        // Keeps the button disabled until the profile reload and Initialise redraw the free chest.
        freeChestButton.interactable = false;

        GlobalAppData.instance.GetBackendManager().GetUserData(delegate (bool success, ProfileData profile)
        {
            bAsyncOpInProgress = false;
            // The server status now includes the pick, so the local decrement is removed.
            recentlyPickedFreebox = 0;

            if (success)
            {
                GlobalAppData.instance.playerProfile = profile;
                UIManager.instance.RefreshHeader();
                UIManager.instance.ReInitialiseDeckScreen(false);
                this.Initialise();
            }
        });
    }

    void OnDestroy()
    {
        // Stops the repeating refresh and drops this instance from the static event, which would
        // otherwise still hold a reference to it.
        CancelInvoke();
        OnReloadBattleBox -= ReloadBattleBox;
    }

    /// <summary>
    /// Fetches fresh status, stores it globally and redraws only the battle chests. The free chest
    /// picks it up on the next Initialise.
    /// </summary>
    void ReloadBattleBox()
    {
        GlobalAppData.instance.GetBackendManager().GetLuckyBoxStatus(delegate (LuckyBox.LuckyBoxStatus result)
        {
            GlobalAppData.instance.luckyBoxStatus = result;
            UpdateBattleChestDisplay(result);
        });
    }
}
