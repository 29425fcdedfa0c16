/*
 * Controls one plot button in the clan city, identified by the serialized plotIndex. Initialise
 * loads the plot's farm data and flags, and UpdateState hides the button for Locked plots. Other
 * plots show an empty marker or the farm name, level, resource counter, lock message and
 * construction timer. Clicks on an empty plot open the farm-type picker for privileged members,
 * and clicks on a built farm open the info popup. Awake subscribes to clan change events, and a
 * farm update with this plot's farm id reloads the data. Initialise has to run before the first
 * Update, which reads data.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuildingPlotUIButtonHandler : MonoBehaviour
{

    [SerializeField]
    private int plotIndex;
    [SerializeField]
    private ClanBuildingPlot buildingPlotHandler;
    [SerializeField]
    private BuildingPlotSelectionHandler plotSelectionPopup;
    [SerializeField]
    private BuildingInfoPopupHandler buildingInfoPopupHandler;

    [SerializeField]
    private GameObject emptyDisplay;
    [SerializeField]
    private Image iconHolder;
    [SerializeField]
    private Sprite[] farmIcons;

    [SerializeField]
    private GameObject infoDisplay;
    [SerializeField]
    private Text farmNameTF;
    [SerializeField]
    private Text levelTF;

    [SerializeField]
    private GameObject constructionInfo;
    [SerializeField]
    private Text constructionTimeRemainingTF;
    [SerializeField]
    private Image constructionFillBar;

    [SerializeField]
    private Button resourceButton;
    [SerializeField]
    private Text resourceAmountTF;
    [SerializeField]
    private Image resourceFillBar;

    [SerializeField]
    private GameObject lockedDisplay;
    [SerializeField]
    private Text lockedLevelTF;


    /// <summary>
    /// Farm for this plot, re-read by plot index after a successful purchase or a matching clan
    /// update.
    /// </summary>
    private ClanFarmData data;
    private bool bHasPrivileges;
    /// <summary>
    /// True when the clan denies this player access to the plot; it blocks clicks, the resource
    /// counter and the construction timer.
    /// </summary>
    private bool bIsLockedToPlayer;


    #region LifeCycle
    void Awake()
    {
        GlobalAppData.instance.OnClanChanges += OnClanChanges;
    }
    /// <summary>
    /// The null check covers app data already torn down when this object is destroyed.
    /// </summary>
    void OnDestroy()
    {
        if(GlobalAppData.instance != null)
        {
            GlobalAppData.instance.OnClanChanges -= OnClanChanges;
        }
    }

    public void Initialise()
    {
        data= ClanData.Current.GetFarmDataByIndex(plotIndex);
        bHasPrivileges = ClanData.Current.DoIHavePrivilege(ClanPrivilege.buildFarms);
        bIsLockedToPlayer = !ClanData.Current.HasAccessToFarm(plotIndex);
        UpdateState();
    }

    /// <summary>
    /// Resources refresh every frame only while no upgrade runs; the construction timer is driven
    /// separately through InvokeRepeating.
    /// </summary>
    void Update()
    {
        if (!data.IsUpgrading())
        {
            UpdateRessources();
        }
    }

    public string GetFarmID()
    {
        if(data!= null)
            return data.farmID;

        return string.Empty;
    }
    #endregion LifeCycle

    #region Update Functions
    Sprite UpdateIcon()
    {
        // Indexed by the enum value minus 1, so value 1 uses index 0. UpdateState calls this
        // before checking for None, so empty plots need an entry too.
        return farmIcons[(int)data.farmType - 1];
        
    }

    void UpdateState()
    {
        if (data.farmType == ClanFarmType.Locked)
        {
            gameObject.SetActive(false);
            return;
        }

        gameObject.SetActive(true);
        iconHolder.sprite = UpdateIcon();
        // Plot clicks come back through OnBuildingClick.
        buildingPlotHandler.Initialise(OnBuildingClick,ClanData.Current.clanLevel);

        if (data.farmType == ClanFarmType.None )
        {
            emptyDisplay.SetActive(true);
        }
        else
        {
            emptyDisplay.SetActive(false);
            UpdateFarmInfo();
            UpdateResourceDisplay();
            ShowConstructionInfo();
        }
    }

    void UpdateFarmInfo()
    {
        infoDisplay.SetActive(true);
        farmNameTF.text = data.GetLocalisedFarmName();
        
        int lvlToShow = data.level;

        // During an upgrade that is not a type change, the label shows the level being built:
        // level 2 shows 3.
        if ( !data.IsChangingType() && data.IsUpgrading() )
        {
            lvlToShow = data.level + 1;
        }

        levelTF.text = StringUtility.GetLocalizedString("level") + " : " + lvlToShow.ToString();
    }


    void UpdateResourceDisplay()
    {
        if(bIsLockedToPlayer)
        {
            lockedDisplay.SetActive(true);
            // The localized format string gets the player level needed to unlock this plot.
            lockedLevelTF.text = string.Format(StringUtility.GetLocalizedString("clan_LockedMessage"), ClanData.Current.GetPlayerLevelToUnlockFarm(plotIndex));
        }
        else
        {
            lockedDisplay.SetActive(false);
            if (data.IsUpgrading())
            {
                resourceButton.gameObject.SetActive(false);
            }
            else
            {
                int amount = data.GetCurrentAmount();
                resourceButton.gameObject.SetActive(true);
                resourceButton.interactable = amount > 0;
                resourceAmountTF.text = amount.ToString() + " / " + data.GetTotalAmount().ToString();
                // Fill is collected over capacity, so 30 of 120 gives 0.25.
                resourceFillBar.fillAmount = amount * 1.0f / data.GetTotalAmount();
            }
        }
    }

    private void UpdateRessources()
    {
        int amount = data.GetCurrentAmount();
        resourceButton.interactable = amount > 0;
        resourceAmountTF.text = amount.ToString() + " / " + data.GetTotalAmount().ToString();
        resourceFillBar.fillAmount = amount * 1.0f / data.GetTotalAmount();
    }

    /// <summary>
    /// Locked plots never show construction info or start the timer.
    /// </summary>
    void ShowConstructionInfo()
    {
        if(bIsLockedToPlayer == true)
        {
            return;
        }

        if (data.IsUpgrading())
        {
            // Ticks once a second, with the first tick at once. The method is named as a string,
            // so renaming UpdateTimer would stop the timer without a compile error.
            InvokeRepeating("UpdateTimer", 0, 1f);
        }
        else
        {
            constructionInfo.SetActive(false);
        }

    }


    void UpdateTimer()
    {
        constructionInfo.SetActive(true);


        int timeRemaining = data.GetRemainingUpgradeTime();
        if (timeRemaining == 0)
        {
            constructionInfo.SetActive(false);
            CancelInvoke("UpdateTimer");
        }
        else
        {
            // Fill is the elapsed share: a total of 3600 seconds with 900 remaining gives 0.75.
            // The timer stops once remaining time reaches 0.
            constructionFillBar.fillAmount = 1 - (timeRemaining * 1.0f) / (data.GetTotalUpgradeTimeInSeconds() *1.0f);
            constructionTimeRemainingTF.text = TimeHelper.GetFormattedTimeRemaining(timeRemaining);
        }


        
    }
    #endregion Update Functions

    #region Button Callbacks
    //from building plot handler
    void OnBuildingClick(string id)
    {
        // The same check runs again in OnClick, which the UI can also call directly.
        if(bIsLockedToPlayer)
        {
            return;
        }

        OnClick();
    }

    public void OnClick()
    {
        if (bIsLockedToPlayer)
        {
            return;
        }

        switch (data.farmType)
        {
            case ClanFarmType.Locked:
                break;
            case ClanFarmType.None:
                ShowFarmSelectPopup();
                break;
            case ClanFarmType.XPFarm:
            case ClanFarmType.GoldFarm:
            case ClanFarmType.ChestFarm:
                OnFarmClick();
                break;
        }
    }

    /// <summary>
    /// Members without the buildFarms privilege get no picker.
    /// </summary>
    void ShowFarmSelectPopup()
    {
        if(!bHasPrivileges)
        {
            return;
        }
        // activate farm selection popup with index of what to build.
        plotSelectionPopup.Initialise(plotIndex, 1, PurchaseFarmForBuildingPlot);
    }

    void CollectResources()
    {
        BuildingPlotUIHelper.CollectResourcesForPlotId(data, plotIndex);
    }

    void OnFarmClick()
    {
        // The build privilege becomes the popup's leader flag.
        buildingInfoPopupHandler.Initialise(data, bHasPrivileges,plotIndex,data.IsUpgrading());
    }

    public void OnCollectClicked()
    {
        int currentAmount = data.GetCurrentAmount();
        if (currentAmount > 0)
        {
            CollectResources();
        }
    }

    #endregion Button Callbacks

    #region Callbacks
    /// <summary>
    /// The picker closes whatever the result; only S_OK reloads this plot.
    /// </summary>
    void PurchaseFarmForBuildingPlot(BackendErrorCode errorMessage)
    {
        plotSelectionPopup.Close();
            switch (errorMessage)
            {
                case BackendErrorCode.S_OK:
                Initialise();
                break;
                default:
                break;
            }

    }

    /// <summary>
    /// Only farm updates whose id matches this plot's farm trigger a reload.
    /// </summary>
    void OnClanChanges(ClanNewsGeneralClanUpdate clanUpdate)
    {
        ClanNewsFarmUpdate farmUpdate = clanUpdate as ClanNewsFarmUpdate;

        if (farmUpdate != null)
        {
            if (farmUpdate.farmID == data.farmID)
            {
                data = ClanData.Current.GetFarmDataByIndex(plotIndex);
                UpdateState();
            }
        }
    }

    #endregion Callbacks
}
