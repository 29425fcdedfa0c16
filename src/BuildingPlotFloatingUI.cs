/*
 * Draws a floating label that follows one plot's anchor object on screen, moved each frame by a
 * UIElementToWorldPosMapper. UpdateIcon picks one state for the plot: empty, under construction or
 * built farm. While the farm panel is visible, the produced amount, progress ring and attention
 * animators refresh every frame. Initialise registers the label's position with
 * BuildingPlotUIHelper, and collecting resources goes through that helper.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuildingPlotFloatingUI :MonoBehaviour
{
    [SerializeField]
    GameObject emptyDisplay;
    [SerializeField]
    GameObject constructionDisplay;
    [SerializeField]
    Image constructionIconHolder;
    [SerializeField]
    GameObject farmInfoDisplay;
    [SerializeField]
    Image farmInfoIconHolder;
    [SerializeField]
    Text farmNameTF;
    [SerializeField]
    Text farmLevelTF;
    [SerializeField]
    Sprite[] farmIcons;
    [SerializeField]
    Sprite[] buildIcons;

    [SerializeField]
    Animator waveAnimator;
    [SerializeField]
    Animator blinkingMarker;

    [SerializeField]
    Text productAmountTF;
    [SerializeField]
    Image progressRingImg;

    [SerializeField]
    Text BuildingPlotIndexTF;
    private UIElementToWorldPosMapper worldPosMapper;

    private ClanFarmData data;

    int MyPlotIndex;

    /// <summary>
    /// Must run before the first Update, which uses worldPosMapper and data. The shown plot number
    /// is one-based, so plotIndex 0 displays "1".
    /// </summary>
    public void Initialise(int plotIndex, GameObject anchor, Camera clanCityCamera, ClanFarmData data)
    {
        this.data = data;
        BuildingPlotIndexTF.text = (plotIndex+1).ToString();
        // Positioning comes before registering, so the helper stores the mapped on-screen
        // position.
        PositionElement(anchor, clanCityCamera);
        // register myself to a lookuptable for resource collectiopn
        BuildingPlotUIHelper.RegisterFarmFloatingElementForPlotIndex(this, plotIndex);

        MyPlotIndex = plotIndex;

        UpdateDisplay();
    }

    void Update()
    {
        // Production refreshes only while the farm panel is visible, which UpdateIcon allows only
        // for a built farm that is not upgrading.
        if(farmInfoDisplay.active)
            UpdateProductionDisplay();

        worldPosMapper.UpdatePosition();
    }

    private void PositionElement(GameObject target, Camera cityCamera)
    {
        worldPosMapper = new UIElementToWorldPosMapper();
        worldPosMapper.Setup(target, gameObject, cityCamera, Vector2.zero);
        worldPosMapper.UpdatePosition();
    }

    private void UpdateDisplay()
    {
        UpdateIcon();
    }

    private void UpdateIcon()
    {
        // Hidden first; only the built-and-idle branch turns it back on.
        farmInfoDisplay.SetActive(false);
        if (data.farmType == ClanFarmType.None)
        {
            // The empty-plot marker appears only for members with the buildFarms privilege.
            emptyDisplay.SetActive(ClanData.Current.DoIHavePrivilege(ClanPrivilege.buildFarms));
        }
        else
        {
            emptyDisplay.SetActive(false);
            if (data.IsUpgrading())
            {
                constructionDisplay.SetActive(true);
                // Both sprite arrays are indexed by the enum value minus 2, so type value 2 uses
                // index 0 and each farm type needs an entry.
                constructionIconHolder.sprite = buildIcons[(int)data.farmType-2];
            }
            else
            {
                constructionDisplay.SetActive(false);
                farmInfoDisplay.SetActive(true);
                farmInfoIconHolder.sprite = farmIcons[(int)data.farmType - 2];
                farmNameTF.text = data.GetLocalisedFarmName();
                farmLevelTF.text = "LEVEL : " + data.level.ToString();
            }
        }
    }

    /// <summary>
    /// Does nothing until some amount has been produced.
    /// </summary>
    public void OnCollectClicked()
    {
        int currentAmount = data.GetCurrentAmount();
        if (currentAmount > 0)
        {
            CollectResources();
        }
    }

    void CollectResources()
    {
        BuildingPlotUIHelper.CollectResourcesForPlotId(data, MyPlotIndex);
    }

    void UpdateProductionDisplay()
    {
        // Negative amounts display as 0.
        int currentAmount = Mathf.Max(0, data.GetCurrentAmount());
        productAmountTF.text = currentAmount.ToString();

        var bResourceAvailable = currentAmount > 0;

        progressRingImg.fillAmount = data.GetProductionPercentage();

        // Wave and marker animations run only while something can be collected.
        if (bResourceAvailable)
        {
            waveAnimator.SetBool("on", true);
            blinkingMarker.SetBool("on", true);
        }
        else
        {
            waveAnimator.SetBool("on", false);
            blinkingMarker.SetBool("on", false);
        }
    }
}
