/*
 * Shows a row of hangar slot markers that follows an entity on screen. Setup shows one empty
 * marker per minion capacity, shifts the offset to center the row, and drives the slot animator
 * from the entity's hangar count. The element destroys itself along with the entity, and Setup
 * must run before the first Update.
 */
using System.Collections.Generic;
using UnityEngine;

public class HangarUIElement : MonoBehaviour {
  private const int MaxHangarElements = 6;
  public List<GameObject> HangarEmptyElements;

  public Animator HangarSlotAnimator;

  public Vector2 Offset;

  private UIElementToWorldPosMapper WorldPosMapper;

  private Entity TargetEntity;

  public void Setup(Entity targetEntity) {
    TargetEntity = targetEntity;
    // The list needs at least six entries, and slots past the capacity stay hidden.
    for (int i = 0; i < MaxHangarElements; ++i) {
      bool activityState = i < targetEntity.Model.EntityConfig.MaxMinions;
      HangarEmptyElements[i].SetActive(activityState);
    }

    HangarSlotAnimator.SetInteger("FilledSlots", targetEntity.Model.MinionsInHangar);

    targetEntity.Model.OnMinionsInHangarChanged += HandleMinionAmountChanged;

    float elementWidth = 28;
    // Each capacity step below four moves the row right by 7 units, a quarter of the element
    // width, so a capacity of 2 adds 14 and a capacity of 6 subtracts 14.
    float thirdWidth = (4 - targetEntity.Model.EntityConfig.MaxMinions) * elementWidth * 0.25f;
    Offset.x += thirdWidth;

    WorldPosMapper = new UIElementToWorldPosMapper();
    // The mapper is created after the offset shift, so it places the row with the centered offset.
    WorldPosMapper.Setup(TargetEntity.gameObject, gameObject, Camera.main, Offset);

    HandleMinionAmountChanged(targetEntity.Model.MinionsInHangar);
    targetEntity.Model.OnDestroyed += HandleEntityDestroyed;
  }

  private void HandleEntityDestroyed(Entity entity) {
    entity.Model.OnDestroyed -= HandleEntityDestroyed;
    DestroyHangerElement();
  }

  public void DestroyHangerElement() {
    Destroy(gameObject);
  }

  private void HandleMinionAmountChanged(int newAmount) {
    // Reads the count from the model and ignores the argument.
    HangarSlotAnimator.SetInteger("HangarFill", TargetEntity.Model.MinionsInHangar);
  }

  private void Update() {
    WorldPosMapper.UpdatePosition();
  }
}
