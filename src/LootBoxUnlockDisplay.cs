/*
 * Drives one inventory slot: it shows the box icon, the arena it came from, any win-streak bonus,
 * the unlock duration or a live countdown and the rush cost, and it switches sets of highlight
 * objects to match the slot's state. Initialise chooses the state: empty for no box, progress for
 * a started unlock, and for an unstarted box either blocked or request depending on the static
 * OneLootBoxInProgress flag, which LootboxInventoryHandler sets before it initialises any slot.
 * The countdown reschedules itself every second and switches the slot to ready when the time runs
 * out. A click opens a ready box directly and otherwise hands the box to the shared popup in rush
 * or start-unlock mode.
 */
using UnityEngine;
using UnityEngine.UI;

public class LootBoxUnlockDisplay : MonoBehaviour
{
    /// <summary>
    /// none is the starting state and is never requested, so the first changeHighlights call always
    /// takes effect.
    /// </summary>
    enum luckyBoxState
    {
        empty,
        request,
        progress,
        ready,
        blocked,
        none
    }

    /// <summary>
    /// This is the slot's index into the profile's luckyBoxInventory, used when opening the box and
    /// passed to the popup.
    /// </summary>
    [SerializeField]
    int slot;

    [SerializeField]
    Button button;

    [SerializeField]
    GameObject boxDisplayRoot;

    [SerializeField]
    Image iconHolder;

    [SerializeField]
    Text luckyBoxArenaTF;

    [SerializeField]
    GameObject timeRemainingRoot;

    [SerializeField]
    Text timeRemainingTF;

    [SerializeField]
    GameObject rushDisplayRoot;

    [SerializeField]
    Image currencyIcon;

    [SerializeField]
    Text unlockAmountTF;

    //highlight roots
    [SerializeField]
    GameObject[] emptyStateObjects;

    [SerializeField]
    GameObject[] requestStateObjects;

    [SerializeField]
    GameObject[] progressStateObjects;

    [SerializeField]
    GameObject[] readyStateObjects;

    [SerializeField]
    GameObject[] blockedStateObjects;

    [SerializeField]
    GameObject BonusGroup;

    [SerializeField]
    Text TxtBonus;

    [SerializeField]
    LootBoxInfoAndUnlockPopupHandler startUnlockPopup;

    private LuckyBoxUnlockInfo LuckyBoxInfo;
    private int secondsRemaining = 0;
    /// <summary>
    /// This caches the last cost shown by UpdateRushCostDisplay.
    /// </summary>
    private int rushCost;
    private luckyBoxState currentState = luckyBoxState.none;

    /// <summary>
    /// The flag is static, so one value is shared by every slot instance.
    /// </summary>
    public static bool OneLootBoxInProgress = false;

    public void Initialise(LuckyBoxUnlockInfo info)
    {
        LuckyBoxInfo = info;

        UpdateLuckyBoxInfo();

        if (LuckyBoxInfo != null)
        {

            if (LuckyBoxInfo.bUnlockStarted)
            {
                changeHighlights(luckyBoxState.progress);
            }
            else
            {
                if (OneLootBoxInProgress == true)
                {
                    changeHighlights(luckyBoxState.blocked);
                }
                else
                {
                    changeHighlights(luckyBoxState.request);
                }
            }

            // populate time to unlock
            int unlockTime = GlobalAppData.instance.luckyBoxDictionary[info.luckyBoxID].unlockTime;
            // For example, 10800 seconds shows "3H", while 9000 seconds becomes 2.5 and shows
            // "2.5H"; only the whole-hour branch activates timeRemainingRoot.
            if (unlockTime % 3600 == 0)     // Exact hours show 0 decimal places
            {
                timeRemainingRoot.SetActive(true);
                timeRemainingTF.text = (unlockTime / 3600).ToString() + "H";
            }
            else                                 // Non whole hours show 1
            {
                float unlockTimeInHours = (float)unlockTime / 3600f;
                timeRemainingTF.text = unlockTimeInHours.ToString("F1") + "H";
            }

            // For a started unlock this overwrites the duration text with the countdown; for an
            // unstarted box it changes nothing, so the duration stays.
            UpdateTimerDisplay();
        }
        else
        {
            changeHighlights(luckyBoxState.empty);
        }
    }

    private void UpdateLuckyBoxInfo()
    {
        // A missing box and an empty box id are treated the same way and hide the box display.
        if (LuckyBoxInfo != null && !string.IsNullOrEmpty(LuckyBoxInfo.luckyBoxID))
        {
            // Get lucky box info from unit dictionary
            RewardUIConfig displayInfo = GetLuckyBoxInfo();

            boxDisplayRoot.SetActive(true);
            iconHolder.sprite = displayInfo.icon;

            luckyBoxArenaTF.text = StringUtility.GetLocalizedString("arena") + 
                                    " " +
                                    LuckyBoxInfo.arenaCollectedIn.ToString();
            
        }
        else
        {
            boxDisplayRoot.SetActive(false);
            iconHolder.sprite = null;

            luckyBoxArenaTF.text = string.Empty;
        }

        // The bonus text is built only when it is positive; for example, a bonus of 10 gives "+10
        // %" followed by the localized label.
        if (BonusGroup != null && LuckyBoxInfo != null)    // Hide the bonus display 
        {
            bool bDisplayBonus = ProfileData.GetWinStreakBonusForStreakLength(LuckyBoxInfo.winStreakWhenCollected) > 0;
            BonusGroup.SetActive(bDisplayBonus);  //Only show if winStreakBonus > 0%

            if( bDisplayBonus )
            {
                TxtBonus.text = "+" + ProfileData.GetWinStreakBonusForStreakLength(LuckyBoxInfo.winStreakWhenCollected) + " %" + StringUtility.GetLocalizedString("boxes_winStreakBonus");
            }
        }
        else if (BonusGroup != null)
        {
            BonusGroup.SetActive(false);
        }
    }

    private RewardUIConfig GetLuckyBoxInfo()
    {
        StoreCrateData crate = BackendManager.Instance.getCrateInfo(LuckyBoxInfo.luckyBoxID, GlobalAppData.instance.getArenaLevel());

        RewardUIConfig info = new RewardUIConfig()
        {
            name = crate.name,
            icon = GlobalAppData.instance.GetUnitIcon(crate.iconId, true)
        };

        return info;
    }

    private void UpdateTimerDisplay()
    {
        // An emptied slot stops any tick that is still pending.
        if(LuckyBoxInfo == null)
        {
            CancelInvoke("UpdateTimerDisplay");
            return;
        }

        if (LuckyBoxInfo.bUnlockStarted)
        {
            timeRemainingRoot.SetActive(true);
            secondsRemaining = TimeHelper.GetSecondsUntilTargetTime(LuckyBoxInfo.GetUnlockTime());

            if (secondsRemaining > 0)
            {
                timeRemainingTF.text = TimeHelper.GetFormattedTimeRemaining(LuckyBoxInfo.GetUnlockTime());
                UpdateRushCostDisplay();

                // The timer re-arms itself until the countdown reaches zero.
                Invoke("UpdateTimerDisplay", 1f);

            }
            else
            {
                timeRemainingTF.text = StringUtility.GetLocalizedString("freeChestReady");
                UpdateRushCostDisplay();
                // A started box whose time has already passed goes to progress in Initialise and
                // then straight to ready here in the same call.
                changeHighlights(luckyBoxState.ready);

                CancelInvoke("UpdateTimerDisplay");
            }
        }
    }

    private void UpdateRushCostDisplay()
    {
        // This branches on the secondsRemaining value that UpdateTimerDisplay has just computed.
        if (secondsRemaining > 0)
        {
            rushDisplayRoot.SetActive(true);
            rushCost = LuckyBoxInfo.GetRushCostForRemainingTime();
            currencyIcon.gameObject.SetActive(true);
            unlockAmountTF.text = rushCost.ToString();
        }
        else
        {
            rushDisplayRoot.SetActive(true);
            currencyIcon.gameObject.SetActive(false);
            unlockAmountTF.text = StringUtility.GetLocalizedString("free");
        }
    }

    public void OnClick()
    {
        UIManager.instance.ConditionalTutorialCheck("unlockLuckyBox");

        //if one is already doing, all user can do is try to rush him

        bool anyBoxUnlocking = false;

        // The whole inventory is scanned at click time, skipping null entries, so the result
        // reflects current time rather than the static flag.
        foreach (LuckyBoxUnlockInfo info in GlobalAppData.instance.playerProfile.luckyBoxInventory)
        {
            if (info == null)
            {
                continue;
            }

            if (info.bUnlockStarted && info.GetTimeLeftInSeconds() > 0)
            {
                anyBoxUnlocking = true;
                break;
            }
        }

        // Empty slots have their button disabled, so this is reached only with a box present.
        if (LuckyBoxInfo.bUnlockStarted)
        {
            // secondsRemaining comes from the most recent timer tick, so it can lag by up to a
            // second.
            if (secondsRemaining > 0)
            {
                RushLuckyBoxOpening();
            }
            else
            {
                OpenLuckybox();
            }
        }
        else
        {
            // If another box is counting down, the popup opens in rush-only mode and offers only
            // the paid open.
            startUnlockPopup.Initialise(LuckyBoxInfo, slot, anyBoxUnlocking);
        }
    }

    private void RushLuckyBoxOpening()
    {
        // rushOnly defaults to false here, so the popup chooses rushOpening because this box's
        // unlock has started.
        startUnlockPopup.Initialise(LuckyBoxInfo, slot);
    }

    private void RushPurchaseCallback(bool bSuccess)
    {
        if (bSuccess) // Charge succeeded - open the box
        {
            OpenLuckybox();
        }
    }

    private void OpenLuckybox()
    {
        string boxId = GlobalAppData.instance.playerProfile.luckyBoxInventory[slot] != null ? GlobalAppData.instance.playerProfile.luckyBoxInventory[slot].luckyBoxID : string.Empty;
        
        // This passes zero hard currency; paid opens go through the popup, which passes its own
        // cost.
        LuckyBoxProvider.Instance.OpenLuckyBox(BackendManager.Instance, LuckyBox.SlotType.Loot, boxId, 0, 0, OpenLuckyBoxCallback, slot);

        // Input stays locked until the reveal's completion callback, or until the null-info branch
        // in OpenLuckyBoxCallback unlocks it.
        UIManager.instance.SetUIInteractionState(false, true);  // will be unlocked if there's some kind of problem in opening the box later on, otherwise locked until reveal is complete

        // Submit pressed free box conditional tutorial complete
        if (UIManager.instance.currentConditionalTutorial != null)
        {
            // Any active conditional tutorial is told that the "openLuckyBox" step is done.
            UIManager.instance.CompleteConditionalTutorial("openLuckyBox");
        }

    }

    private void OpenLuckyBoxCallback(luckyBoxInfo boxInfo)
    {
        // Check we have data to Display
        if (boxInfo == null)
        {
            Debug.LogError("boxInfo was null");
            UIManager.instance.SetUIInteractionState(true, true);
            return;
        }

        LuckyBoxProvider.Instance.HideUIDelegate = () => UIManager.instance.SetCameraActivationState(false);
        LuckyBoxProvider.Instance.ShowUIDelegate = () => UIManager.instance.SetCameraActivationState(true);
        // Unlike the popup, the completion here re-initialises the screens and restores input
        // without closing anything.
        LuckyBoxProvider.Instance.ShowLuckyBoxAsync(boxInfo, () => 
        {
            UIManager.instance.ReinitialiseScreen(0);
            UIManager.instance.ReInitialiseDeckScreen(false);
            UIManager.instance.SetUIInteractionState(true, true);
        });

        // The header refreshes as soon as the reveal starts.
        UIManager.instance.RefreshHeader();
    }

    private void RushPurchaseFailCallback(bool bConfirm)
    {
        if(bConfirm == true)    // Visit store Direct to Cred
        {
            UIManager.instance.GotToStoreAndViewCurrencyBundles();
        }
    }

    /// <summary>
    /// Requesting the current state does nothing; otherwise the old state's objects are hidden, the
    /// new state's objects are shown, and the button is made interactable in every state except
    /// empty.
    /// </summary>
    private void changeHighlights(luckyBoxState state)
    {
        //get rid of old highlight
        if (state == currentState)
        {
            return;
        }

        // This switch reads currentState before it is overwritten at the end, which is why it
        // hides the old set.
        switch (currentState)
        {
            case luckyBoxState.empty:
                foreach (GameObject go in emptyStateObjects)
                {
                    go.SetActive(false);
                }
                break;
            case luckyBoxState.progress:
                foreach (GameObject go in progressStateObjects)
                {
                    go.SetActive(false);
                }
                break;
            case luckyBoxState.ready:
                foreach (GameObject go in readyStateObjects)
                {
                    go.SetActive(false);
                }
                break;
            case luckyBoxState.request:
                foreach (GameObject go in requestStateObjects)
                {
                    go.SetActive(false);
                }
                break;
            case luckyBoxState.blocked:
                foreach (GameObject go in blockedStateObjects)
                {
                    go.SetActive(false);
                }
                break;
            case luckyBoxState.none:
                break;

        }

        //add new highlights
        switch (state)
        {
            case luckyBoxState.empty:
                foreach (GameObject go in emptyStateObjects)
                {
                    go.SetActive(true);
                }

                // Empty is the only state that disables the button, which keeps clicks away from a
                // null box.
                button.interactable = false;
                break;
            case luckyBoxState.progress:
                foreach (GameObject go in progressStateObjects)
                {
                    go.SetActive(true);
                }

                button.interactable = true;
                break;
            case luckyBoxState.ready:
                foreach (GameObject go in readyStateObjects)
                {
                    go.SetActive(true);
                }

                button.interactable = true;
                break;
            case luckyBoxState.request:
                foreach (GameObject go in requestStateObjects)
                {
                    go.SetActive(true);
                }

                button.interactable = true;
                break;
            case luckyBoxState.blocked:
                foreach (GameObject go in blockedStateObjects)
                {
                    go.SetActive(true);
                }

                button.interactable = true;
                break;
            case luckyBoxState.none:
                break;
        }

        // The state is recorded last so the next call knows which set to hide.
        currentState = state;
    }
}
