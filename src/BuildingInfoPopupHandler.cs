/*
 * Shows a popup for one clan farm plot, with its current level stats, next-level stats and upgrade
 * cost, plus the controls to upgrade, change type or skip upgrade time. Initialise stores the farm
 * data, leader flag, plot index and upgrading flag, then PopulatePopup redraws every field from
 * the clanFarmDataMatrix rows for the farm type. Row level-1 holds the current level and row level
 * holds the next one. Upgrade and change stay interactable only for a leader whose farm is not
 * upgrading. While an upgrade runs, a leader sees three skip buttons in their place. Backend
 * answers to the upgrade request hide the popup, and change opens BuildingPlotSelectionHandler.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BuildingInfoPopupHandler : MonoBehaviour
{
    #region Members
    /// <summary>
    /// Farm being shown; set by Initialise and read by PopulatePopup and every callback.
    /// </summary>
    private ClanFarmData clanFarmData;
    private bool bIsClanLeader;
    private int plotIndex;
    /// <summary>
    /// Matrix row for the current level; assigned only when the level is not 0.
    /// </summary>
    private clanFarmDataMatrix upgradeData;
    /// <summary>
    /// Matrix row for the next level; assigned only when the matrix has a row past the current
    /// level.
    /// </summary>
    private clanFarmDataMatrix nextLevelData;

    /// <summary>
    /// When true, upgrade and change are disabled and, for a leader, the skip buttons replace them.
    /// </summary>
    private bool bIsUpgrading;

    [SerializeField]
    private Text buildingNameTF;
    [SerializeField]
    private Text buildingLevelTF;
    [SerializeField]
    private Text buildingDescriptionTF;

    [SerializeField]
    private Text currentProductionTF;
    [SerializeField]
    private Text currentStorageTF;

    [SerializeField]
    private Text nextLevelTF;
    [SerializeField]
    private Text nextLevelProductionTF;
    [SerializeField]
    private Text nextLevelStorageTF;

    [SerializeField]
    private Text upgradeTimeTF;
    [SerializeField]
    private Text upgradeCostTF;

    [SerializeField]
    private GameObject currentLevelDisplay;
    [SerializeField]
    private GameObject nextLevelDisplay;
    [SerializeField]
    private GameObject costDisplay;

    [SerializeField]
    private Button upgradeButton;
    [SerializeField]
    private Button changeButton;
    [SerializeField]
    private Text upgradeTF;

    [SerializeField]
    private Image ImgBuildingTypeIcon;
    [SerializeField]
    private Image ImgBuildingCurrentLevel;
    [SerializeField]
    private Image ImgBuildingNextLevel;

    /// <summary>
    /// Searched by sprite name in GetBuildingSpriteForFarmType.
    /// </summary>
    [SerializeField]
    private List<Sprite> FarmTypeIcons;

    /// <summary>
    /// populateSkipUpgradeButtons writes indexes 0 to 2 (one hour, ten hours, all remaining), so
    /// both arrays need at least three entries.
    /// </summary>
    [SerializeField]
    private Button[] skipUpgradeTimeButtons;
    [SerializeField]
    private Text[] skipUpgradeTimeCostTFs;

    /// <summary>
    /// Index 0 belongs to the current-level panel and index 1 to the next-level panel; the same
    /// holds for ImgProdGoodIcons.
    /// </summary>
    [SerializeField]
    private List<Image> ImgStorageIcons;
    [SerializeField]
    private List<Image> ImgProdGoodIcons;
    /// <summary>
    /// Searched by sprite name in GetGoodsSpriteForFarmType.
    /// </summary>
    [SerializeField]
    private List<Sprite> GoodsIcons;

    [SerializeField]
    private BuildingPlotSelectionHandler buildingPlotSelectionHandler;
    #endregion // Members

    #region Functions
    /// <summary>
    /// Activates the popup and redraws all of it from the arguments, so calling it again is how the
    /// popup refreshes (UpgradeButtonClicked does this).
    /// </summary>
    public void Initialise(ClanFarmData data, bool isLeader, int plotIndex,bool isUpgrading)
    {
        gameObject.SetActive(true);
        clanFarmData = data;
        bIsClanLeader = isLeader;
        bIsUpgrading = isUpgrading;
        this.plotIndex = plotIndex;
        PopulatePopup();
    }

    private void PopulatePopup()
    {
        // Localization keys come from the enum name of the farm type; the description uses the
        // same key with "_desc" appended.
        buildingNameTF.text = StringUtility.GetLocalizedString(clanFarmData.farmType.ToString());
        buildingLevelTF.text = StringUtility.GetLocalizedString("level") + " " + clanFarmData.level.ToString();
        buildingDescriptionTF.text = StringUtility.GetLocalizedString(clanFarmData.farmType.ToString()+"_desc");

        //current resources
        if (clanFarmData.level != 0)
        {
            currentLevelDisplay.SetActive(true);
            // Matrix rows are zero-based by level, so level 1 reads row 0 and level 3 reads row 2.
            upgradeData = clanFarmDataMatrix.GetFarmDataByFarmType(clanFarmData.farmType)[clanFarmData.level - 1];
            currentProductionTF.text = upgradeData.production.ToString();
            currentStorageTF.text = upgradeData.max.ToString();
            
            ImgBuildingTypeIcon.sprite = GetBuildingSpriteForFarmType(clanFarmData.farmType);
 
            // For a GoldFarm at level 2 the key is "GoldFarm_2_icon"; the next-level key below
            // uses level + 1.
            string currentIconKey = string.Format("{0}_{1}_icon", clanFarmData.farmType.ToString(), clanFarmData.level);
            ImgBuildingCurrentLevel.sprite = GlobalAppData.instance.GetUnitIcon(currentIconKey, false);
            ImgStorageIcons[0].sprite = GetGoodsSpriteForFarmType(clanFarmData.farmType);
            ImgProdGoodIcons[0].sprite = GetGoodsSpriteForFarmType(clanFarmData.farmType);
        }
        else//building lvl 0
        {
            currentLevelDisplay.SetActive(false);
        }
            
        int nextLevel = (clanFarmData.level + 1);

        // next level resources
        if (clanFarmDataMatrix.GetFarmDataByFarmType(clanFarmData.farmType).Count >= (clanFarmData.level + 1))
        {
            nextLevelDisplay.SetActive(true);
            costDisplay.SetActive(true);
            nextLevelData = clanFarmDataMatrix.GetFarmDataByFarmType(clanFarmData.farmType)[clanFarmData.level];
            nextLevelTF.text = StringUtility.GetLocalizedString("level") + " " + nextLevel.ToString();
            nextLevelProductionTF.text = nextLevelData.production.ToString();
            nextLevelStorageTF.text = nextLevelData.max.ToString();

            upgradeTimeTF.text = StringUtility.GetLocalizedString("upgradeTime") + " " + nextLevelData.upgTime +"H";

            var cost = nextLevelData.upgCostSC;
            upgradeCostTF.text = cost.ToString();
            // Only the colour warns of a shortfall; the button stays interactable, and
            // UpgradeButtonClicked checks the currency again.
            upgradeTF.color = cost > ClanData.Current.clanCurrency ? Color.red : Color.white;
            //toggles button ON only when clan has higher privilege aka - leader.
            upgradeButton.interactable = changeButton.interactable =  bIsClanLeader && !bIsUpgrading;

            ImgStorageIcons[1].sprite = GetGoodsSpriteForFarmType(clanFarmData.farmType);
            ImgProdGoodIcons[1].sprite = GetGoodsSpriteForFarmType(clanFarmData.farmType);

            string nextIconKey = string.Format("{0}_{1}_icon", clanFarmData.farmType.ToString(), clanFarmData.level + 1);
            ImgBuildingNextLevel.sprite = GlobalAppData.instance.GetUnitIcon(nextIconKey, false);
        }
        else//max level reached
        {
            // At max level only upgrading is blocked; the change button still follows the leader
            // and upgrading rules.
            nextLevelDisplay.SetActive(false);
            upgradeTimeTF.text = StringUtility.GetLocalizedString("maxLevelReached");
            costDisplay.SetActive(false);
            upgradeButton.interactable = false;
            changeButton.interactable = bIsClanLeader && !bIsUpgrading;
        }
        // Skip costs are computed only when the skip buttons will be shown.
        if (bIsClanLeader && bIsUpgrading)
        {
            populateSkipUpgradeButtons();
        }
        // Always called, so a farm that is no longer upgrading gets its upgrade and change buttons
        // back.
        toggleSkipUpgradeButtons(bIsClanLeader && bIsUpgrading);
    }

    /// <summary>
    /// Maps the farm type to a goods sprite name; types outside the switch match none of its names,
    /// and Find returns null when no sprite matches.
    /// </summary>
    Sprite GetGoodsSpriteForFarmType(ClanFarmType farmType)
    {
        string iconId = string.Empty;
        switch (farmType)
        {
            case ClanFarmType.XPFarm:
                iconId = "ui_xp_icon";
                break;
            case ClanFarmType.GoldFarm:
                iconId = "ui_coin_icon";
                break;
            case ClanFarmType.ChestFarm:
                iconId = "ui_box_icon";
                break;
        }
        return GoodsIcons.Find(x => x.name == iconId);
    }

    /// <summary>
    /// Builds "ui_farm_xp_icon", "ui_farm_sc_icon" or "ui_farm_cards_icon" and looks it up by
    /// sprite name.
    /// </summary>
    Sprite GetBuildingSpriteForFarmType(ClanFarmType farmType)
    {
        string farmTypeStr = string.Empty;

        switch(farmType)
        {
            case ClanFarmType.XPFarm:
                farmTypeStr = "xp";
                break;
            case ClanFarmType.GoldFarm:
                farmTypeStr = "sc";
                break;
            case ClanFarmType.ChestFarm:
                farmTypeStr = "cards";
                break;
        }
        string iconName = string.Format("ui_farm_{0}_icon", farmTypeStr);
        return FarmTypeIcons.Find(x => x.name == iconName);
    }

    #region Callbacks
    /// <summary>
    /// The cost comes from GetUpgradeCost, not from the upgCostSC shown in the popup. A cost of 0
    /// or less counts as a failed lookup. On success the popup redraws at once, and
    /// UpgradeFarmCallback hides it whatever code the backend returns.
    /// </summary>
    public void UpgradeButtonClicked()
    {
        int upgradeCost = clanFarmData.GetUpgradeCost();
        long clanCurrency = ClanData.Current.clanCurrency;

        if (upgradeCost > 0)
        {
            if (clanCurrency >= upgradeCost)
            {
                Debug.Log("Upgrade should start now");

                GlobalAppData.instance.GetBackendManager().UnlockClanFarm(plotIndex, ClanFarmType.None, false, UpgradeFarmCallback);
                // refresh UI
                Initialise(clanFarmData, true, plotIndex, bIsUpgrading);
            }
            else
            {
                ClanCityUIHandler.instance.ShowErrorMessage(StringUtility.GetLocalizedString("errorHeader"), StringUtility.GetLocalizedString("notEnoughClanSC"));
                Debug.Log("Not enough SC");
            }
        }
        else
        {
            Debug.Log("failed to load cost");
        }
    }

    /// <summary>
    /// The current level and changeFarmType = true go to the picker, which reports through
    /// changeFarmTypeErrorCallback.
    /// </summary>
    public void ChangeButtonPressed()
    {
        // activate farm selection popup with index of what to change.
        buildingPlotSelectionHandler.Initialise(plotIndex,clanFarmData.level, changeFarmTypeErrorCallback, true);
    }
    /// <summary>
    /// Closes the picker for any returned code, success included.
    /// </summary>
    void changeFarmTypeErrorCallback(BackendErrorCode errorMessage)
    {
        buildingPlotSelectionHandler.Close();
    }
    /// <summary>
    /// Hides this popup for any returned code.
    /// </summary>
    void UpgradeFarmCallback(BackendErrorCode errorMessage)
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Each cost is seconds skipped divided by GetClanUpgradeTimeSkipCost, truncated to int. If
    /// that returns 600, one hour costs 6, ten hours cost 60, and 4500 remaining seconds cost 7.
    /// Button 0 needs more than an hour left, button 1 more than ten hours, and button 2 is always
    /// enabled. Any button is disabled and its cost shown red when the cost exceeds the player's
    /// hard currency.
    /// </summary>
    void populateSkipUpgradeButtons()
    {
        int remainingTime = clanFarmData.GetRemainingUpgradeTime();
        int currentHardCurrency = (int)GlobalAppData.instance.playerProfile.hardCurrency;

        int unitCost = (int)(3600f / GlobalAppData.instance.globalVariableDictionary.GetClanUpgradeTimeSkipCost());
        skipUpgradeTimeCostTFs[0].text = unitCost.ToString();
        skipUpgradeTimeCostTFs[0].color = Color.white;
        skipUpgradeTimeButtons[0].interactable = remainingTime > 3600;
        if (unitCost > currentHardCurrency)
        {
            skipUpgradeTimeCostTFs[0].color = Color.red;
            skipUpgradeTimeButtons[0].interactable = false;
        }

        unitCost = (int)(36000f / GlobalAppData.instance.globalVariableDictionary.GetClanUpgradeTimeSkipCost());
        skipUpgradeTimeCostTFs[1].text = unitCost.ToString();
        skipUpgradeTimeCostTFs[1].color = Color.white;
        skipUpgradeTimeButtons[1].interactable = remainingTime > 36000;
        if (unitCost > currentHardCurrency)
        {
            skipUpgradeTimeCostTFs[1].color = Color.red;
            skipUpgradeTimeButtons[1].interactable = false;
        }

        // The third option prices the whole remaining time.
        unitCost = (int)(clanFarmData.GetRemainingUpgradeTime() / GlobalAppData.instance.globalVariableDictionary.GetClanUpgradeTimeSkipCost());
        skipUpgradeTimeCostTFs[2].text = unitCost.ToString();
        skipUpgradeTimeCostTFs[2].color = Color.white;
        skipUpgradeTimeButtons[2].interactable = true;
        if (unitCost > currentHardCurrency)
        {
            skipUpgradeTimeCostTFs[2].color = Color.red;
            skipUpgradeTimeButtons[2].interactable = false;
        }
    }

    /// <summary>
    /// Shows the skip buttons and hides upgrade and change, or the reverse.
    /// </summary>
    void toggleSkipUpgradeButtons(bool turnOn)
    {
        
        for (int i = 0; i < skipUpgradeTimeButtons.Length; i++)
        {
            skipUpgradeTimeButtons[i].gameObject.SetActive(turnOn); 
        }
        upgradeButton.gameObject.SetActive(!turnOn);
        changeButton.gameObject.SetActive(!turnOn);
    }

    /// <summary>
    /// UI index 0 to 2 maps to ClanFarmRushType value index + 1. The response callback does
    /// nothing, so this popup is not redrawn here.
    /// </summary>
    public void SkipUpgradeTimeClicked(int index)
    {
        if (BackendManager.Instance && clanFarmData != null)
        {
            ClanFarmRushType type = (ClanFarmRushType)(1 + index);
            BackendManager.Instance.RushClanFarm(clanFarmData.farmID, type, (BackendErrorCode errorCode) =>
            {
            });
        }
    }
    #endregion // Callbacks
    #endregion // Functions
}
