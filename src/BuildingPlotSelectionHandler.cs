/*
 * Fills a scrolling list that serves as a picker, either for a plot's farm type or for a turret.
 * Each Initialise overload activates the panel, empties the list and instantiates one element per
 * option, handing each element the plot or turret index and level it needs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BuildingPlotSelectionHandler : MonoBehaviour
{
    #region Members
    private int level;
    private int index;

    [SerializeField]
    private Transform scrollingListContent;
    [SerializeField]
    private FarmTypeButton scrollerPrefab;
    [SerializeField]
    private BuildTurretElement turretScrollerPrefab;

    #endregion
    #region Functions
    
        #region Core
    /// <summary>
    /// The level is stored for PopulateScroller and forwarded to each FarmTypeButton along with the
    /// callback.
    /// </summary>
    public void Initialise(int plotIndex, int level, Action<BackendErrorCode> callback, bool changeFarmType=false)
    { 
        gameObject.SetActive(true);
        this.level = level;

        PopulateScroller(plotIndex, callback, changeFarmType);

    }
    public void Initialise(int turretIndex, int level)
    {
        gameObject.SetActive(true);

        PopulateTurretScroller(turretIndex, level);
    }

    public void Initialise(int turretIndex, int level, string skipTurret)
    {
        gameObject.SetActive(true);

        PopulateTurretScroller(turretIndex, level, skipTurret);
    }
    void PopulateScroller(int plotIndex, Action<BackendErrorCode> callback, bool changeFarmType)
    {
        ClearScroller();
        // Enum values 2 to 4 are the candidates; a type is listed only when GetFarmData returns
        // null for it.
        for (int i = 2; i < 5; i++)
        {
            var farmData = ClanData.Current.GetFarmData((ClanFarmType)i);
            if (farmData == null)
            {
                var element = Instantiate(scrollerPrefab);
                element.gameObject.transform.SetParent(scrollingListContent, false);

                element.Initialise(plotIndex, (ClanFarmType)i, callback, level, changeFarmType);

            }
        }
    }

    void PopulateTurretScroller(int index, int level,string skipTurret="")
    {
        ClearScroller();
        List<unitData> turretData = new List<unitData>();
        
        // Three fixed turret ids are offered; the one equal to skipTurret is left out.
        if (skipTurret != "ud_8_02")
            turretData.Add(GlobalAppData.instance.unitsDictionary["ud_8_02"]);
        if (skipTurret != "ud_8_03")
            turretData.Add(GlobalAppData.instance.unitsDictionary["ud_8_03"]);
        if (skipTurret != "ud_8_04")
            turretData.Add(GlobalAppData.instance.unitsDictionary["ud_8_04"]);

        for (int i = 0; i < turretData.Count; i++)
        {
            var element = Instantiate(turretScrollerPrefab);
            element.gameObject.transform.SetParent(scrollingListContent, false);
            element.Initialise(turretData[i], level, index);
        }
    }

    /// <summary>
    /// Removes children from last to first. Destroy takes effect at the end of the frame, so
    /// elements added in the same frame sit beside the old ones until then.
    /// </summary>
    void ClearScroller()
    {
        int childcount = scrollingListContent.childCount;
        if(0<childcount)
        {
            for (int i = childcount-1; i >= 0 ; i--)
            {
                Destroy(scrollingListContent.GetChild(i).gameObject);
            }
        }
    }
    /// <summary>
    /// Only hides the panel; its elements remain until the next populate clears them.
    /// </summary>
    public void Close()
    {
        gameObject.SetActive(false);
    }
        #endregion // Core
    #endregion //Functions
}
