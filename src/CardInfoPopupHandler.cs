/*
 * Fills a card detail popup for a unit owned by the player or a clan, or shown for an opponent or
 * a commander, and handles its buttons. Initialise sets the shared fields (unit, profileToUse,
 * bIsClanUnit, callbackID and skin indexes), and the upgrade, skin-toggle and close handlers read
 * them afterwards. An upgrade goes to the backend, and its success callback calls Initialise again
 * so the popup shows the new level. Skin changes are written to the profile while the popup is
 * open, and they are sent to the backend only when it closes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CardInfoPopupHandler : MonoBehaviour
{
    /// <summary>
    /// Base unit of the popup. Local reassignments inside Initialise do not change it, so later
    /// calls still start from the unit that was passed in.
    /// </summary>
    private unitData unit;
    /// <summary>
    /// Index into heroUnitStageButtons of the stage currently shown. It is never reset between
    /// popups.
    /// </summary>
    private int heroUnitStageSelected;

    [SerializeField]
    private Button[] heroUnitStageButtons;
    [SerializeField]
    private GameObject heroUnitStagesButtonsHolder;
    [SerializeField]
    private CardHandler unitIconHolder;
    [SerializeField]
    private Button skinToggleButton;
    [SerializeField]
    private GameObject skinLockedDisplay;
    [SerializeField]
    private Text unitNameTF;
    [SerializeField]
    private Text unitDescriptionTF;
    [SerializeField]
    private Button selectionButton;
    [SerializeField]
    private Button clanCardRequestButton;
    [SerializeField]
    private Button upgradeButton;
    [SerializeField]
    private GameObject upgradeElement;

    [SerializeField]
    private Image rarityColorDisplay;
    [SerializeField]
    private Text rarityTF;

    [SerializeField]
    private GameObject upgradeInfoDisplay;
    [SerializeField]
    private Text upgradeCardCostTF;
    [SerializeField]
    private Text upgradeSCCostTF;

    [SerializeField]
    private CoreStatsDisplayHandler coreUnitStatDisplayHandler;
    [SerializeField]
    private WeaponDisplayElement[] weaponDisplayElements;

    [SerializeField]
    private CardUpgradePopupHandler upgradePopup;

    /// <summary>
    /// Invoked with callbackID when "select" is pressed. A null value makes "select" only close the
    /// popup.
    /// </summary>
    private Action<string> onSelectCallback;
    [SerializeField] private WeaponTargetDisplayHandler targetDisplay;
    [SerializeField]
    private TutorialUIManager tutorialManager;

    /// <summary>
    /// Skin index read from the profile when the popup opened. On close it is compared with the
    /// profile value to decide whether the backend needs an update.
    /// </summary>
    private int startingSkinIndex;
    private int currentSkinIndex;

    private string callbackID = string.Empty;

    /// <summary>
    /// Set by Initialise and read later by the upgrade and skin handlers. It is either the player's
    /// profile or a clan's.
    /// </summary>
    ProfileData profileToUse;
    /// <summary>
    /// True when profileToUse belongs to a different user id than the player, which routes upgrades
    /// to the clan endpoint and takes hero levels from the clan level.
    /// </summary>
    bool bIsClanUnit;


    /// <summary>
    /// The order matters. ShowUpgradeInfo sets upgradeButton.interactable, and the weapon loop
    /// later reads that flag to choose between the next-level and current-level display.
    /// heroUnitLevel picks a hero stage variant, and 0 keeps the base unit.
    /// </summary>
    public void Initialise(unitData unit, Action<string> callback, bool bSelectable = true, int heroUnitLevel = 0, ProfileData alternateProfile = null)
    {
        this.gameObject.SetActive(true);
        heroUnitStagesButtonsHolder.SetActive(false);
        profileToUse = alternateProfile == null ? GlobalAppData.instance.playerProfile : alternateProfile;
        // Comparing with the player's own id means that passing the player's profile explicitly
        // still counts as a non-clan unit.
        bIsClanUnit = profileToUse.userID != GlobalAppData.instance.playerProfile.userID;

        this.unit = unit;
        this.onSelectCallback = callback;
        this.callbackID = unit.uniqueID;
        if (bIsClanUnit)
        {
            unitIconHolder.InitialiseForClan(unit, null, profileToUse);
            clanCardRequestButton.gameObject.SetActive(true);
        }
        else
        {
            unitIconHolder.Initialise(unit);
            clanCardRequestButton.gameObject.SetActive(false);
        }

        unitNameTF.text = StringUtility.GetLocalizedString(unit.uniqueID + "_name");
        unitDescriptionTF.text = StringUtility.GetLocalizedString(unit.uniqueID + "_desc");

        updateRarityDisplay(unit.rarity);

        UpdateUnitTypeIcon();

        //skin stuff
        this.UpdateSkin(profileToUse);
        this.UpdateSkinDisplay(profileToUse);
        //we don't want to show the selection button for special units they can't be selected on the decks page.
        selectionButton.gameObject.SetActive(profileToUse.cardCollection.ContainsKey(unit.uniqueID) && unit.cardType != StringConstants.UNIT_SPECIAL);

        // Returns true only when the card is below max level and the profile can pay both costs.
        // When it is true, the stat and weapon displays preview level unitLevel + 1.
        var upgradeable = this.ShowUpgradeInfo(profileToUse);
        this.upgradeButton.interactable = upgradeable;

        //fetch card level for card data display
        var unitLevel = 1;

        // Unowned cards keep unitLevel 1. Owned cards convert the stored collection level through
        // TotalLevel.
        if (profileToUse.cardCollection.ContainsKey(unit.uniqueID))
        {
            unitLevel = unit.TotalLevel(profileToUse.cardCollection[unit.uniqueID].level);
        }
        upgradeElement.gameObject.SetActive(true);

        if (upgradeable)
        {
            this.coreUnitStatDisplayHandler.InitialiseAndShowUpgradeInfo(unit, unitLevel + 1, false, profileToUse);
        }
        else
        {
            // A hero that can't be upgraded shows the stage buttons. Its stats use the player
            // level, or the clan level for clan units, rather than the card level.
            if (unit.cardType.Equals(StringConstants.UNIT_HERO))
            {
                heroUnitStagesButtonsHolder.SetActive(true);
                updateCurrentHeroUnitSelectedButton();
                if (heroUnitLevel != 0)
                {
                    // Looks up a stage variant by suffixing the id, e.g. stage 2 of id X becomes
                    // "X_2". Only the local unit changes, and this.unit keeps the base unit.
                    unit = GlobalAppData.instance.unitsDictionary[unit.uniqueID + "_" + heroUnitLevel];
                }

                int playerLevel = bIsClanUnit ? ClanData.Current.clanLevel : GlobalAppData.instance.GetPlayerLevelInfo().playerLevel;
                this.coreUnitStatDisplayHandler.InitialiseForOpponent(unit, playerLevel);
            }
            else
            {
                this.coreUnitStatDisplayHandler.Initialise(unit, unitLevel, profileToUse);
            }
        }

        // Hides every weapon slot first, so slots left over from a previously shown unit with more
        // attacks don't stay visible.
        for (int i = 0; i < weaponDisplayElements.Length; i++)
        {
            weaponDisplayElements[i].gameObject.SetActive(false);
        }

        // For these two unit ids, the weapons come from the unit named by spawnUnitId instead of
        // the card itself.
        if (unit.uniqueID == "ud_3_08" || unit.uniqueID == "ud_3_14")
        {
            unit = GlobalAppData.instance.unitsDictionary[unit.spawnUnitId];
        }

        if (!string.IsNullOrEmpty(unit.attacks))
        {
            char[] split = new char[1];
            split[0] = ':';
            // Attack ids are colon-separated, e.g. "a:b" fills slots 0 and 1. There must be at
            // least as many slots as ids, and every id must exist in both dictionaries, or the
            // lookups and indexing throw.
            string[] attackUids = unit.attacks.Split(split);
            attackData weaponData;
            IUniqueId modContaining;
            for (int i = 0; i < attackUids.Length; i++)
            {
                weaponData = GlobalAppData.instance.weaponsDictionary[attackUids[i]];
                modContaining = GlobalAppData.instance.weaponEffectsDictionary[weaponData.actionDataID];

                weaponDisplayElements[i].gameObject.SetActive(true);

                // Only spells pass their lifetime to the weapon display. Every other entity type
                // passes 0.
                var spellLifeTime = unit.entityType == StringConstants.CARD_SPELL ? unit.lifetime : 0;
                if (upgradeButton.interactable)
                {
                    weaponDisplayElements[i].InitialiseAndShowUpgrades(modContaining, weaponData, unitLevel + 1, false, spellLifeTime);
                }
                else
                {
                    int level = 0;
                    if (bIsClanUnit)
                    {
                        level = unit.cardType.Equals(StringConstants.UNIT_HERO) ? ClanData.Current.clanLevel : unitLevel;
                    }
                    else
                    {
                        level = unit.cardType.Equals(StringConstants.UNIT_HERO) ? GlobalAppData.instance.GetPlayerLevelInfo().playerLevel : unitLevel;
                    }
                    // For heroes, level is the player or clan level, and for other units the card
                    // level. The third argument is true for negative rarity, which
                    // updateRarityDisplay treats as a hero when it equals -1.
                    weaponDisplayElements[i].Initialise(modContaining, weaponData, unit.rarity < 0, false, level, spellLifeTime);
                }
            }
        }

        //TUTORIAL
        if (tutorialManager != null)
        {
            // Receives the id of unit as it stands after any stage or spawn-unit reassignment
            // above.
            tutorialManager.OnTutorialCardPressed(unit.uniqueID);
        }
    }

    /// <summary>
    /// Reads the skin index only for owned cards. For unowned cards, both indexes keep whatever the
    /// previous popup left in them.
    /// </summary>
    private void UpdateSkin(ProfileData alternateProfile = null)
    {
        ProfileData profileToUse = alternateProfile == null ? GlobalAppData.instance.playerProfile : alternateProfile;

        if (profileToUse.cardCollection.ContainsKey(unit.uniqueID))
        {
            this.currentSkinIndex = profileToUse.cardCollection[unit.uniqueID].skinIndex;
            this.startingSkinIndex = this.currentSkinIndex;
        }
    }

    /// <summary>
    /// The toggle is shown only for owned, non-special cards that have more than one skin id. The
    /// locked overlay always starts hidden.
    /// </summary>
    private void UpdateSkinDisplay(ProfileData alternateProfile = null)
    {
        ProfileData profileToUse = alternateProfile == null ? GlobalAppData.instance.playerProfile : alternateProfile;

        //we only want to show this for cards we have unlocked
        if (!profileToUse.cardCollection.ContainsKey(unit.uniqueID) || unit.cardType == StringConstants.UNIT_SPECIAL)
        {
            if (this.skinToggleButton != null)
            {
                this.skinToggleButton.gameObject.SetActive(false);
                this.skinLockedDisplay.gameObject.SetActive(false);
            }
        }
        else if (this.skinToggleButton != null)
        {
            var skinList = unit.GetSkinIDsAsList();
            this.skinToggleButton.gameObject.SetActive(skinList.Count > 1);
            this.skinLockedDisplay.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Maps the unit type to an icon index: ground 0, air 1, building 2, none 3. Any other value
    /// logs a warning and still sends index 0.
    /// </summary>
    private void UpdateUnitTypeIcon()
    {
        if(targetDisplay != null)
        {
            var idx = 0;
            switch (unit.unitType)
            {
                case StringConstants.UNIT_GROUND:
                    idx = 0;
                    break;
                case StringConstants.UNIT_AIR:
                    idx = 1;
                    break;
                case StringConstants.UNIT_BUILDING:
                    idx = 2;
                    break;
                case StringConstants.UNIT_NONE:
                    idx = 3;
                    break;
                default:
                    Debug.LogWarning("UNIT IS A SPELL, NO ICON");
                    break;
            }
            targetDisplay.UpdateUnitTypeIcons(idx);
        }
    }

    /// <summary>
    /// A rarity of -1 uses the hero colour and label. Any other value indexes CardRarityColors and
    /// builds the localisation key, e.g. rarity 2 becomes "rarity2".
    /// </summary>
    private void updateRarityDisplay(int rarity)
    {
        if (rarity == -1)
        {
            this.rarityColorDisplay.color = GlobalColors.Instance.HeroUnitColor;
            this.rarityTF.text = StringUtility.GetLocalizedString("rarityHero");
        }
        else
        {
            this.rarityColorDisplay.color = GlobalColors.Instance.CardRarityColors[rarity];
            this.rarityTF.text = StringUtility.GetLocalizedString("rarity" + rarity.ToString());
        }
    }

    /// <summary>
    /// A null upgrade info disables the button and returns false. Below max level, it shows the
    /// costs at index cardInfo.level. For example, level 3 of max 5 shows upgradeCosts[3], and the
    /// method returns true only if softCurrency and owned cards both cover the cost.
    /// </summary>
    private bool ShowUpgradeInfo(ProfileData alternateProfile = null)
    {
        ProfileData profileToUse = alternateProfile == null ? GlobalAppData.instance.playerProfile : alternateProfile;

        UpgradeInformation upInfo = GlobalAppData.instance.GetUpgradeInfo(unit.uniqueID, -1, profileToUse);
        if (upInfo == null)
        {
            upgradeButton.interactable = false;
            return false;
        }
        if (upInfo.cardInfo.level < GlobalAppData.instance.upgrades[upInfo.unit.rarity].MaxLevel)
        {
            UpgradeCostData upgradeCost = GlobalAppData.instance.upgrades[upInfo.unit.rarity].upgradeCosts[upInfo.cardInfo.level];
            upgradeInfoDisplay.SetActive(true);
            upgradeCardCostTF.text = upgradeCost.cardCost.ToString();
            upgradeSCCostTF.text = upgradeCost.scCost.ToString();
            //hard currency cost doesn't need check as it's skipping the cost
            if (profileToUse.softCurrency >= upgradeCost.scCost &&
                upInfo.cardInfo.owned >= upInfo.upgInfo.cardCost)
            {
                return true;
            }
            return false;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Read-only view at a fixed level. The callback is cleared and the selection, upgrade and skin
    /// controls are hidden, so only "close" does anything useful.
    /// </summary>
    public void InitialiseForOpponent(unitData data, int level, int selectedSkin = 0)
    {
        this.gameObject.SetActive(true);

        this.unit = data;
        this.onSelectCallback = null;
        this.callbackID = unit.uniqueID;

        unitIconHolder.InitialiseForOpponent(unit, level, null, selectedSkin);

        updateRarityDisplay(unit.rarity);



        unitNameTF.text = StringUtility.GetLocalizedString(unit.uniqueID + "_name");
        unitDescriptionTF.text = StringUtility.GetLocalizedString(unit.uniqueID + "_desc");
        selectionButton.gameObject.SetActive(false);
        upgradeElement.SetActive(false);
        coreUnitStatDisplayHandler.InitialiseForOpponent(unit, level);
        // testUnit supplies the weapons, so the spawn-unit substitution below leaves this.unit and
        // the displayed name untouched.
        var testUnit = data;

        UpdateUnitTypeIcon();

        if (this.skinToggleButton != null)
        {
            this.skinToggleButton.gameObject.SetActive(false);
        }

        if (unit.uniqueID == "ud_3_08" || unit.uniqueID == "ud_3_14")
        {
            testUnit = GlobalAppData.instance.unitsDictionary[unit.spawnUnitId];
        }

        for (int i = 0; i < weaponDisplayElements.Length; i++)
        {
            weaponDisplayElements[i].gameObject.SetActive(false);
        }



        if (!string.IsNullOrEmpty(testUnit.attacks))
        {
            char[] split = new char[1];
            split[0] = ':';
            string[] attackUids = testUnit.attacks.Split(split);
            attackData weaponData;
            IUniqueId modContaining;
            for (int i = 0; i < attackUids.Length; i++)
            {
                weaponData = GlobalAppData.instance.weaponsDictionary[attackUids[i]];
                modContaining = GlobalAppData.instance.weaponEffectsDictionary[weaponData.actionDataID];

                weaponDisplayElements[i].gameObject.SetActive(true);

                // Unlike the owned-card path, no spell lifetime is passed here, and the fourth
                // argument is true.
                weaponDisplayElements[i].Initialise(modContaining, weaponData, testUnit.rarity < 0, true, level);
            }

            attackData attack = GlobalAppData.instance.weaponsDictionary[attackUids[0]];
        }
    }

    /// <summary>
    /// Updates only the callback, icon, skin button and texts. The unit, callbackID, stats and
    /// weapons keep whatever the previous Initialise call set.
    /// </summary>
    public void Initialise(CommanderData unit, Action<string> callback)
    {
        this.onSelectCallback = callback;

        unitIconHolder.Initialise(unit, null);
        
        if (this.skinToggleButton != null)
        {
            this.skinToggleButton.gameObject.SetActive(false);
        }

        unitNameTF.text = StringUtility.GetLocalizedString(unit.uniqueID + "_name");
        unitDescriptionTF.text = StringUtility.GetLocalizedString(unit.uniqueID + "_desc");
    }

    /// <summary>
    /// Re-enables the previous stage button, disables the chosen one, then rebuilds the popup from
    /// the base unit with that stage as heroUnitLevel.
    /// </summary>
    public void OnHeroUnitStageButtonClicked(int stage)
    {
        heroUnitStageButtons[heroUnitStageSelected].interactable = true;
        heroUnitStageButtons[stage].interactable = false;
        heroUnitStageSelected = stage;

        Initialise(unit, onSelectCallback, false, stage);
    }

    /// <summary>
    /// Leaves every button clickable except the one for the current stage.
    /// </summary>
    private void updateCurrentHeroUnitSelectedButton()
    {
        for (int i = 0; i < heroUnitStageButtons.Length; i++)
        {
            heroUnitStageButtons[i].interactable = !(heroUnitStageSelected == i);
        }
    }

    public void OnButtonPressed(string cmd)
    {
        switch (cmd)
        {
            // Only the player's own profile is checked, and the backend is called only when
            // toggling actually changed the stored index. The upgrade cost texts are cleared so
            // the next card doesn't show stale values.
            case "close":
                //check to see if the player's stored skinSelection is different than the one we have currently. if they are the same it's unnecessarily updating the index
                if(GlobalAppData.instance.playerProfile.cardCollection.ContainsKey(unit.uniqueID) &&
                    this.startingSkinIndex != GlobalAppData.instance.playerProfile.cardCollection[unit.uniqueID].skinIndex)
                {
                    //we want to update this
                    BackendManager.Instance.UpdateSkinIndex(unit.uniqueID, GlobalAppData.instance.playerProfile.cardCollection[unit.uniqueID].skinIndex, (bool success) => {
                        // The result is only logged, and the popup closes without waiting for it.
                        Debug.LogFormat("UpdateSkinIndex - {0}", success);
                    });
                }

                upgradeInfoDisplay.SetActive(false);
                upgradeCardCostTF.text = string.Empty;
                upgradeSCCostTF.text = string.Empty;
                this.gameObject.SetActive(false);
                break;
            case "select":
                // Fires the callback before closing, and closing may then send a skin update.
                if (onSelectCallback != null) onSelectCallback(callbackID);
                this.OnButtonPressed("close");
                break;
            case "upgrade":
                // Guards against an upgrade before any unitData Initialise has set the field.
                if(unit == null)
                {
                    Debug.LogWarning("ATTEMPTING TO UPGRADE A NON SUPPORTED UNIT TYPE");
                    return;
                }

                this.UpgradeCard();
                break;
            case "toggleSkin":
                this.ToggleToNextSkin();
                break;
        }
    }

    private void OnUpgradeComplete(bool bSuccess, unitData unit)
    {
        upgradePopup.gameObject.SetActive(true);
        upgradePopup.Initialise(unit);
    }



    /// <summary>
    /// Clan cards go to the clan endpoint with the current clan id. Player cards need their
    /// collection entry, and when it is missing the method logs an error and sends nothing. Both
    /// requests report back through OnCompleteUpgradeCallback or UpgradeError.
    /// </summary>
    private void UpgradeCard()
    {
        if (bIsClanUnit)
        {
            BackendManager.Instance.UpgradeClanCard(ClanData.Current.clanID, unit.uniqueID, (CardCollectionInfo cardInfo, int rewardedClanXP) =>
            {
                this.OnCompleteUpgradeCallback(cardInfo, rewardedClanXP);
            }, (string error) =>
            {
                this.UpgradeError(error);
            });

        }
        else
        {
            CardCollectionInfo ci = GlobalAppData.instance.playerProfile.cardCollection.GetValueOrNull(unit.uniqueID);
            if (ci != null)
            {
                GlobalAppData.instance.GetBackendManager().UpgradeCard(ci, OnCompleteUpgradeCallback, UpgradeError);
            }
            else
            {
                Debug.LogError("[SSLog] can not find card collection info:" + unit.uniqueID);
            }
        }
        
    }

    /// <summary>
    /// Shows the after-upgrade popup, refreshes the deck screen and header (or the tutorial deck
    /// screen when no UIManager exists), then rebuilds this popup. It passes a null profile for
    /// player cards so the player's profile is used again.
    /// </summary>
    private void OnCompleteUpgradeCallback(CardCollectionInfo card, int xpGained)
    {
        //need to reinitialise the deck display
        upgradePopup.Initialise(unit, bIsClanUnit ? profileToUse : null);
        if (UIManager.instance != null)
        {
            UIManager.instance.ReInitialiseDeckScreen();
            UIManager.instance.RefreshHeader();
            UIManager.instance.GiveHeaderXP(xpGained, unitIconHolder.transform.position);
        }
        else
        {
            // Fallback for the tutorial scene, found by object name.
            TutorialUIManager tm = GameObject.Find("TutorialElements").GetComponent<TutorialUIManager>();
            if (tm != null)
            {
                tm.ReinitialiseDeckScreen();
            }
        }
        // Passes the current selection-button visibility and stage 0, so a hero returns to its
        // base stage after an upgrade.
        this.Initialise(unit, onSelectCallback, selectionButton.gameObject.activeSelf, 0, bIsClanUnit ? profileToUse : null);
    }

    private void UpgradeError(string msg)
    {

    }


    /// <summary>
    /// Cycles the preview with wraparound, e.g. with 3 skins index 2 goes to 0. Index 0 and skins
    /// in the player's ownedSkins are written to the profile. Other skins are previewed with the
    /// locked overlay and leave the stored index unchanged.
    /// </summary>
    private void ToggleToNextSkin()
    {
        var skinIDs = unit.GetSkinIDsAsList();
        var skinCount = skinIDs.Count;
        this.currentSkinIndex = this.currentSkinIndex + 1 == skinCount ? 0 : this.currentSkinIndex + 1;



        //the first skin is always available
        if(currentSkinIndex == 0)
        {
            profileToUse.cardCollection[unit.uniqueID].SetNewSkinIndex(this.currentSkinIndex);
            this.skinLockedDisplay.gameObject.SetActive(false);
        }
        else
        {
            //check if it's in ownedSkins
            if(GlobalAppData.instance.playerProfile.ownedSkins != null && GlobalAppData.instance.playerProfile.ownedSkins.Contains(unit.GetSkinForIndex(this.currentSkinIndex)))
            {
                profileToUse.cardCollection[unit.uniqueID].SetNewSkinIndex(this.currentSkinIndex);
                this.skinLockedDisplay.gameObject.SetActive(false);
            }
            else
            {
                //bring up the locked display
                this.skinLockedDisplay.gameObject.SetActive(true);
            }
        }

        // The icon updates even for locked skins, so the player can preview them.
        unitIconHolder.UpdateIconForSkin(skinIDs[this.currentSkinIndex]);
    }
}
