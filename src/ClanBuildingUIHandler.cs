/*
 * Keeps a screen-space marker over a building's anchor each frame and shows an icon for the
 * building type; clicks send the stored ID to the stored callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ClanBuildingUIHandler : MonoBehaviour
{
  private UIElementToWorldPosMapper worldPosMapper;
  private Action<string> clickFunc;
  private string clickID;
  [SerializeField]
  private Sprite[] buildingTypeIcons;
  [SerializeField]
  private Image iconHolder;

  public void Initialise(GameObject target, Camera cityCamera, BuildingType type, Action<string> _clickFunc, string _clickID)
  {
    this.clickFunc = _clickFunc;
    this.clickID = _clickID;
    this.PositionElement(target, cityCamera);
    this.UpdateDisplay(type);
  }

  /// <summary>
  /// Update reuses this mapper every frame, so Initialise must run before the first Update.
  /// </summary>
  private void PositionElement(GameObject target, Camera cityCamera)
  {
    this.worldPosMapper = new UIElementToWorldPosMapper();
    this.worldPosMapper.Setup(target, this.gameObject, cityCamera, Vector2.zero);
    this.worldPosMapper.UpdatePosition();
  }

  private void UpdateDisplay(BuildingType type)
  {
    if (!((UnityEngine.Object) this.iconHolder != (UnityEngine.Object) null))
      return;
    // The enum value is used as the array index, so buildingTypeIcons needs an entry for every
    // type in use.
    this.iconHolder.sprite = this.buildingTypeIcons[(int) type];
  }

  public void OnClick()
  {
    if (this.clickFunc == null)
      return;
    this.clickFunc(this.clickID);
  }

  private void Update()
  {
    this.worldPosMapper.UpdatePosition();
  }
}
