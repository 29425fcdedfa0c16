/*
 * Base behaviour for clan city buildings. Each one is shown or hidden by comparing a level value
 * against its unlock level, can spawn one floating UI marker tied to its anchor, and reports
 * clicks by passing its clickID to the callback given at initialisation.
 */
using System;
using UnityEngine;

public class ClanBuilding : MonoBehaviour
{
  [SerializeField]
  [Tooltip("This value will represent either the population needed or the clan level needed for this building to be made active")]
  protected int unlockLevel;
  [SerializeField]
  protected bool isMinUnlock;
  [SerializeField]
  [Tooltip("This anchor will be used to create a screen based transform to show UI elements for this particular building. Defaults to null")]
  protected Transform UIAnchor;
  [SerializeField]
  [Tooltip("This ID is used in the click function to perform the correct action")]
  protected string clickID;
  [SerializeField]
  private ClanBuildingUIHandler uiElementPrefab;
  [SerializeField]
  private BuildingType type;
  protected Action<string> clickFunc;
  private ClanBuildingUIHandler uiElementInstance;
  public GameObject ClanEmblem;

  public virtual void Initialise(Action<string> clickFunc, int currentLevel)
  {
    this.clickFunc = clickFunc;
    this.SetBuildingState(currentLevel);
  }

  /// <summary>
  /// With isMinUnlock the building stays visible from unlockLevel upward; otherwise it is visible
  /// only at that exact level. For unlockLevel 3, levels 3, 4 and 5 show it in the first mode, but
  /// only 3 in the second.
  /// </summary>
  private void SetBuildingState(int level)
  {
    if (this.isMinUnlock)
      this.gameObject.SetActive(level >= this.unlockLevel);
    else
      this.gameObject.SetActive(level == this.unlockLevel);
  }

  /// <summary>
  /// Runs at most once per building, and only when an anchor is set. The clickFunc here goes to the
  /// marker and is separate from the one stored by Initialise.
  /// </summary>
  public virtual void SpawnUIElement(Transform buildingUIRoot, Camera clanCityCamera, System.Action<string> clickFunc = null)
  {
    if ((UnityEngine.Object) this.UIAnchor == (UnityEngine.Object) null || (UnityEngine.Object) this.uiElementInstance != (UnityEngine.Object) null)
      return;
    this.uiElementInstance = UnityEngine.Object.Instantiate<ClanBuildingUIHandler>(this.uiElementPrefab);
    this.uiElementInstance.transform.SetParent(buildingUIRoot, false);
    this.uiElementInstance.transform.localScale = new Vector3(1f, 1f, 1f);
    this.uiElementInstance.Initialise(this.UIAnchor.gameObject, clanCityCamera, this.type, clickFunc, this.clickID);
  }

  /// <summary>
  /// Leaves the emblem unchanged when no sprite exists for the ID or the object has no
  /// MaterialTextureExchanger.
  /// </summary>
  public void SetClanEmblem(int emblemID)
  {
    MaterialTextureExchanger component = this.ClanEmblem.GetComponent<MaterialTextureExchanger>();
    Sprite clanEmblem = ClanData.GetClanEmblem(emblemID);
    if (!(bool) ((UnityEngine.Object) clanEmblem))
      return;
    Texture texture = clanEmblem.texture;
    if (!((UnityEngine.Object) component != (UnityEngine.Object) null))
      return;
    component.SetMaterialTexture(texture);
  }

  public virtual void BuildingClick()
  {
    if (this.clickFunc == null)
      return;
    this.clickFunc(this.clickID);
  }
}
