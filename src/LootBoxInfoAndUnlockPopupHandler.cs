/*
 * Shows a lucky box's contents, name and icon for one inventory slot, and lets the player either
 * start its unlock or pay hard currency to open it early. Initialise picks a mode from the
 * rush-only flag and whether the unlock has started, and that mode decides which root is visible
 * and what OnButtonPressed does. While an unlock is running, UpdateTimerDisplay reschedules itself
 * every second to refresh the remaining time and rush cost, until the time reaches zero or Close
 * cancels it. Opening goes through LuckyBoxProvider, whose callback plays the reveal, then
 * refreshes the screens, re-enables the UI and closes the popup.
 */
using UnityEngine;
using UnityEngine.UI;


public class LootBoxInfoAndUnlockPopupHandler : MonoBehaviour
{
    [SerializeField]
    CrateContentInfoHandler crateContentDisplay;

    [SerializeField]
    GameObject rushRoot;

    [SerializeField]
    Text luckyBoxNameTF;

    [SerializeField]
    Text timeRemainingTF;

   [SerializeField]
    Text costTF;

    [SerializeField]
    Image boxRewardImage;

    [SerializeField]
    GameObject startOpenRoot;

    [SerializeField]
    Button buyButton;

    /// <summary>
    /// initialise is only the value before the first Initialise call; neither switch acts on it.
    /// </summary>
    enum state
    {
        initialise,
        startUnlock,
        rushOpening,
        rushOnly
    }

    private LuckyBoxUnlockInfo luckyBoxinfo;
    private int slot;

    private state currentState = state.initialise;

    /// <summary>
    /// This is updated only while a started unlock's timer is ticking, and AttemptOpen reads it to
    /// choose between a free open and a rush.
    /// </summary>
    private int secondsRemaining = 0;
    
    public void Initialise(LuckyBoxUnlockInfo info, int slot, bool bRushOnly = false )
    {
        gameObject.SetActive(true);

        buyButton.interactable = true;  // re-enable the button if user backed out of error box

        luckyBoxinfo = info;

        this.slot = slot;
       
        PopulateCrateInfo();

        if(bRushOnly)
        {
            currentState = state.rushOnly;
        }
        else
        {
            // The rush-only flag overrides the box status; otherwise a started unlock means
            // rushing and an unstarted one means offering to start.
            currentState = luckyBoxinfo.bUnlockStarted ? state.rushOpening : state.startUnlock;
        } 
        

        // The two roots are mutually exclusive: both rush modes show rushRoot, and only
        // startUnlock shows startOpenRoot.
        rushRoot.SetActive((currentState == state.rushOpening || currentState== state.rushOnly));
        startOpenRoot.SetActive(currentState == state.startUnlock);

        switch(currentState)
        {
            case state.initialise:
                break;

            case state.startUnlock:
                UIManager.instance.CheckForConditionalTutorial("ct_003");
                break;

            case state.rushOpening:
            case state.rushOnly:
                ShowRushInfo();
                break;
        }
    }

    private void ShowRushInfo()
    {
        UIManager.instance.CheckForConditionalTutorial("ct_008");
        
        UpdateTimerDisplay();
    }

    private void PopulateCrateInfo()
    {
        // Crate data is looked up for the player's current arena level, and the win-streak bonus
        // stored with the box is then applied to it.
        StoreCrateData crate = BackendManager.Instance.getCrateInfo(luckyBoxinfo.luckyBoxID, GlobalAppData.instance.getArenaLevel());

        float bonus = ProfileData.GetWinStreakBonusForStreakLength(luckyBoxinfo.winStreakWhenCollected);
        crate.scBonusAmount = bonus; // Prices are static at the time lucky box is collected. No need to calculate again.

        // Display the reward
        crateContentDisplay.Initialise(crate);

        // Display box name
        luckyBoxNameTF.text = StringUtility.GetLocalizedString(crate.name + "_name");

        //display the box icon
        Sprite sSprite = GlobalAppData.instance.GetUnitIcon(crate.iconId, true);
        // A null sprite leaves whatever image the reused popup showed last.
        if (sSprite != null)
        {
            boxRewardImage.sprite = sSprite;
        }
    }

    private void UpdateTimerDisplay()
    {
        if (luckyBoxinfo.bUnlockStarted)
        {
            
            // The remaining time is recomputed from the unlock time on every tick instead of being
            // decremented, so delayed ticks do not build up drift.
            secondsRemaining = TimeHelper.GetSecondsUntilTargetTime(luckyBoxinfo.GetUnlockTime());

            if(secondsRemaining > 0)
            { 
                timeRemainingTF.text = TimeHelper.GetFormattedTimeRemaining(luckyBoxinfo.GetUnlockTime());
                costTF.text = luckyBoxinfo.GetRushCostForRemainingTime().ToString();

                // The method is scheduled by name, and Close cancels it by the same string, so
                // renaming the method means updating both strings.
                Invoke("UpdateTimerDisplay", 1f);
            
            }
            else
            {
                timeRemainingTF.text = StringUtility.GetLocalizedString("freeChestReady");
                costTF.text = StringUtility.GetLocalizedString("free");

                CancelInvoke("UpdateTimerDisplay");
            }
        }
        else
        {
            // populate time to unlock
            int unlockTime = luckyBoxinfo.GetUnlockTimeInSeconds();
            // For example, 7200 seconds shows "2H", while 5400 seconds becomes 1.5 and shows
            // "1.5H".
            if (unlockTime % 3600 == 0)     // Exact hours show 0 decimal places
            {

                timeRemainingTF.text = (unlockTime / 3600).ToString() + "H";

            }
            else                                 // Non whole hours show 1
            {
                float unlockTimeInHours = (float)unlockTime / 3600f;
                timeRemainingTF.text = unlockTimeInHours.ToString("F1") + "H";
            }

            // In startUnlock mode costTF is left as it is, because that mode shows startOpenRoot
            // instead of the rush cost.
            if( currentState == state.rushOnly )
            {
                costTF.text = luckyBoxinfo.GetTotalRushCost().ToString();
            }
        }
    }

    public void OnButtonPressed()
    {
        // This completes the ct_003 tutorial that the startUnlock mode raised, and it runs before
        // the press is acted on.
        if (UIManager.instance.currentConditionalTutorial != null && UIManager.instance.currentConditionalTutorial.uniqueID == "ct_003")
        {
            UIManager.instance.CompleteConditionalTutorial(UIManager.instance.currentConditionalTutorial.buttonID);
        }

        switch (currentState)
        {
            case state.rushOpening:
            case state.rushOnly:
                AttemptRush();
                break;

            case state.startUnlock:
                AttemptToStartUnlock();
                break;

        }
    }

    private void AttemptOpen()
    {
        if (secondsRemaining <= 0)
        {
            OpenLuckybox(0);
        }
        else
        {
            AttemptRush();
        }
    }

    private void AttemptRush()
    {
        int rushCost = luckyBoxinfo.bUnlockStarted ? luckyBoxinfo.GetRushCostForRemainingTime() : luckyBoxinfo.GetTotalRushCost();    // if we don't need to start the unlock process (e.g. the watch ad route) then the normal rush cost isn't calculated, so we need to get the full rush cost
        int hardCurrency = (int)GlobalAppData.instance.playerProfile.hardCurrency;

        // Only a cost strictly greater than the balance fails, so a cost equal to the balance goes
        // ahead and opens the box.
        if (rushCost > hardCurrency)
        {
            PopupData popupData = new PopupData();
            popupData.bCancel = true;
            popupData.headerText = StringUtility.GetLocalizedString("Err_header");
            popupData.bodyText = StringUtility.GetLocalizedString("Popup_TextOutOfCredits");
            // When the player confirms the error popup, the callback sends them to the store;
            // cancelling leaves the popup open.
            popupData.callback = RushPurchaseFailCallback;
            
            if(GlobalAppData.instance != null)
            { 
                GlobalAppData.instance.ShowPopup(popupData);
            }

            
        }
        else
        {
            OpenLuckybox(rushCost);
        }
    }
    
    private void RushPurchaseFailCallback(bool bConfirm)
    {
        if(bConfirm == true)     // Visit store Direct to HC Tab
        {
            UIManager.instance.GotToStoreAndViewCurrencyBundles();
            Close();
        }

    }

    private void AttemptToStartUnlock()
    {
        // During a tutorial the unlock proceeds only if the tutorial check allows the
        // "startLuckyBoxOpen" step.
        if (UIManager.instance.currentConditionalTutorial != null && !UIManager.instance.ConditionalTutorialButtonCheck("startLuckyBoxOpen"))
        {
            return;
        }

        // The request is asynchronous, and the result arrives later through StartUnlockSuccess or
        // StartUnlockError.
        BackendManager.Instance.StartUnlockingLuckyBoxInSlot(slot, StartUnlockSuccess, StartUnlockError);

        // only press will button will be clickable at this point, regardless of tutorial
        UIManager.instance.CompleteConditionalTutorial("startLuckyBoxOpen"); 
        buyButton.interactable = false;                                                     // in case tutorial is skipped
    }

    private void StartUnlockSuccess(LuckyBoxUnlockInfo info)
    {
        UIManager.instance.ReinitialiseScreen(0);

        Close();
    }

    private void StartUnlockError(string error)
    {
        // This re-enables the button that AttemptToStartUnlock disabled, so the player can retry.
        buyButton.interactable = true;

        Debug.LogWarning("ERROR : " + error);
    }

    private void OpenLuckybox(int costHC)
    {
        // An empty slot sends an empty box id instead of dereferencing null.
        string boxId = GlobalAppData.instance.playerProfile.luckyBoxInventory[slot] != null ? GlobalAppData.instance.playerProfile.luckyBoxInventory[slot].luckyBoxID : string.Empty;
        
        // costHC is the hard currency charged: 0 from AttemptOpen when the timer has finished,
        // otherwise the rush cost.
        LuckyBoxProvider.Instance.OpenLuckyBox(BackendManager.Instance, LuckyBox.SlotType.Loot, boxId, 0, costHC, OpenLuckyBoxCallback, slot);
        
        // Input stays locked from here until the reveal's completion callback, or until the
        // null-info branch below unlocks it.
        UIManager.instance.SetUIInteractionState(false, true);  // will be unlocked if there's some kind of problem in opening the box later on, otherwise locked until reveal is complete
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

        // The delegates are set before the reveal starts so that it can switch the UI cameras off
        // and back on.
        LuckyBoxProvider.Instance.HideUIDelegate = () => UIManager.instance.SetCameraActivationState(false);
        LuckyBoxProvider.Instance.ShowUIDelegate = () => UIManager.instance.SetCameraActivationState(true);
        LuckyBoxProvider.Instance.ShowLuckyBoxAsync(boxInfo,
            () =>
            {
                UIManager.instance.ReinitialiseScreen(0);
                UIManager.instance.ReInitialiseDeckScreen(false);
                UIManager.instance.SetUIInteractionState(true, true);

                Close();
            });

        // The header refreshes as soon as the reveal starts rather than waiting for it to finish.
        UIManager.instance.RefreshHeader();
    }

    


    public void Close()
    {
        // This stops any pending timer tick so a hidden popup does not keep updating its text.
        CancelInvoke("UpdateTimerDisplay");

        this.gameObject.SetActive(false);
    }

}
