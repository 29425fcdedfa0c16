/*
 * A building plot that reads its farm record from the current clan by plotIndex and shows the
 * matching mesh. That is empty ground, construction, or one of the per-level models for gold, XP
 * or chest farms. Plots the player cannot access still get their mesh but no floating UI.
 */
using System;
using UnityEngine;

public class ClanBuildingPlot : ClanBuilding
{
  [SerializeField]
  private int plotIndex;
  [SerializeField]
  private GameObject emptyPlot;
  [SerializeField]
  private GameObject construction;
  [SerializeField]
  private GameObject plotBorder;
  [SerializeField]
  private GameObject[] goldFarmBuildingLevels;
  [SerializeField]
  private GameObject[] xpFarmBuildingLevels;
  [SerializeField]
  private GameObject[] cardFarmBuidingLevels;
  [SerializeField]
  private BuildingPlotFloatingUI uiPlotElementPrefab;
  private BuildingPlotFloatingUI uiPlotElementInstance;
  private ClanFarmData data;
  private bool bIsLockedToPlayer;

  /// <summary>
  /// Base initialisation runs first, so the level-based show or hide still applies before the farm
  /// data is read.
  /// </summary>
  public override void Initialise(Action<string> clickFunc, int currentLevel)
  {
    base.Initialise(clickFunc, currentLevel);
    this.data = ClanData.Current.buildingPlots[this.plotIndex];
    this.bIsLockedToPlayer = !ClanData.Current.HasAccessToFarm(this.plotIndex);
    this.UpdateMesh();
    if (this.bIsLockedToPlayer)
      return;
    this.SpawnUIElement(ClanCityUIHandler.instance.GetFloatingUIRoot(), ClanCityUIHandler.instance.Get3DCamera(), (Action<string>) null);
  }

  private void UpdateMesh()
  {
    // isEmpty and isUpgrading are computed separately, so a plot with no farm type that reports
    // upgrading shows both objects. The border appears only for a farm that exists and is not
    // upgrading.
    bool isEmpty = this.data.farmType == ClanFarmType.None;
    bool isUpgrading = this.data.IsUpgrading();
    bool isBuilt = this.data.farmType != ClanFarmType.None && !isUpgrading;
    this.emptyPlot.SetActive(isEmpty);
    this.construction.SetActive(isUpgrading);
    this.plotBorder.SetActive(isBuilt);
    this.UpdateFarmSpecificMesh(this.goldFarmBuildingLevels, ClanFarmType.GoldFarm);
    this.UpdateFarmSpecificMesh(this.xpFarmBuildingLevels, ClanFarmType.XPFarm);
    this.UpdateFarmSpecificMesh(this.cardFarmBuidingLevels, ClanFarmType.ChestFarm);
  }

  /// <summary>
  /// Activates at most one model per array: the one at index level - 1 when the type matches, and
  /// none while upgrading. A GoldFarm at level 2 shows goldFarmBuildingLevels[1]; a level outside
  /// the array shows nothing.
  /// </summary>
  private void UpdateFarmSpecificMesh(GameObject[] buildings, ClanFarmType type)
  {
    for (int index = 0; index < buildings.Length; ++index)
    {
      GameObject gameObject = buildings[index];
      bool flag;
      if (this.data.IsUpgrading())
      {
        flag = false;
      }
      else
      {
        flag = this.data.farmType == type;
        flag = flag && this.data.level - 1 == index;
      }
      gameObject.SetActive(flag);
    }
  }

  /// <summary>
  /// Unlike the base, the plot marker is re-initialised with the current data on every call, and
  /// the clickFunc argument is ignored.
  /// </summary>
  public override void SpawnUIElement(Transform buildingUIRoot, Camera clanCityCamera, System.Action<string> clickFunc = null)
  {
    if ((UnityEngine.Object) this.UIAnchor == (UnityEngine.Object) null)
      return;
    if ((UnityEngine.Object) this.uiPlotElementInstance == (UnityEngine.Object) null)
    {
      this.uiPlotElementInstance = UnityEngine.Object.Instantiate<BuildingPlotFloatingUI>(this.uiPlotElementPrefab);
      this.uiPlotElementInstance.transform.SetParent(buildingUIRoot, false);
      this.uiPlotElementInstance.transform.localScale = new Vector3(1f, 1f, 1f);
    }
    this.uiPlotElementInstance.Initialise(this.plotIndex, this.UIAnchor.gameObject, clanCityCamera, this.data);
  }

  public override void BuildingClick()
  {
    base.BuildingClick();
  }
}
