using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fill bar with some additional stuff for the health bar.
/// </summary>
public class HealthBar : FillBar {
  #region Inspector
  /// <summary>
  /// List of images to display as icons in the healthbar, one of which will get revealed.
  /// </summary>
  [SerializeField]
  private List<Image> ImgHeroUnitIconsPerStage;

  /// <summary>
  /// Image component of the health overlay image.
  /// </summary>
  [SerializeField]
  private Image healthbar;

  /// <summary>
  /// Image comp of the health overlay background.
  /// </summary>
  [SerializeField]
  private Image healthbarBG;

  /// <summary>
  /// Text component to display the health number.
  /// </summary>
  [SerializeField]
  private Text TxtHPs;

  /// <summary>
  /// Text component to display the entity level.
  /// </summary>
  [SerializeField]
  private Text TxtLevel;

  /// <summary>
  /// Height of the health bar, in pixels..
  /// </summary>
  [SerializeField]
  private float absoluteHeight;

  /// <summary>
  /// Multiplicator that determines the width depending on health points of the units.
  /// </summary>
  [SerializeField]
  private float relativeWidth;

  /// <summary>
  /// Minimum width in Px.
  /// </summary>
  [SerializeField]
  private float minimumWidth;

  /// <summary>
  /// UI side representation of the shield pool.
  /// </summary>
  [SerializeField]
  private Slider ShieldFillbar;
  #endregion

  // Destruction type.
  private HPBarDestroyType DestroyType;

  // Maximum width of the healthbar.
  private float maximumWidth = 100f;

  // Transform.
  private RectTransform ThisRectTrans;

  // Parent RecTrans.
  private RectTransform ParentRectTrans;

  /// <summary>
  /// The entity this health bar should update.
  /// </summary>
  public Entity ObservedEntity;

  // The canvas projection cam.
  private Camera ProjectedCamera;

  // If this is observing a building.
  private bool isBuilding;

  // The local players slot.
  private PlayerSlot localSlot;

  // If the value changed yet and ui should be updated.
  private bool ValueChanged;

  // The updater for low frame rate updating.
  private TimedUpdater Updater;

  // Additional height offset for enemies.
  [SerializeField]
  private float extraEnemyHeight = 5f;

  /// <summary>
  /// Creates this health bar for a given entity.
  /// </summary>
  public void SetupForEntity(Entity entity, HPBarDestroyType destroyType, bool showHPText = false, Camera specifiedCam = null)
  {
    // A destroyed Unity object compares equal to null here, so bars for entities already gone are
    // skipped.
    if (entity == null)
    {
      Debug.LogWarning("Trying to create hpbar for destroyed entity.");
      return;
    }

    // Set a reference to the unit
    ObservedEntity = entity;
    isBuilding = ObservedEntity.Model.EntityConfig.UnitType == UnitType.Building;

    // Register the to events of observed entities.
    entity.Model.OnCurrentHealthUpdated += HandleHealthChanged;
    entity.Model.OnPositionChanged += UpdatePosition;
    entity.Model.OnDestroyed += HandleEntityDestroyed;
    // Every subscription here is removed in HandleEntityDestroyed only for WithEntity bars; other
    // destroy types keep them.
    entity.Model.GenericData.OnValueChanged += HandleGenericDataValueChanged;

    // Update the healthbar fill according to the actual health of the unit.
    UpdateFillForEntity();

    // Sets the visuals of the healthbar to reflect ally / enemy / neutral.
    UpdateColor(entity.Model.PlayerSlotBelongingTo);

    // Get and set the healthbars destroy type.
    DestroyType = destroyType;

    // Add Return the default scaling of 1, normally, it is shrunk by its parent usually.

    transform.localScale = new Vector3(1f, 1f, 1f);

    // Resize the healthbar depending on the entities HP.
    float width = Mathf.Min(minimumWidth + (entity.Model.MaxHealth * relativeWidth) / 1000f, maximumWidth);
    // With minimumWidth 20, relativeWidth 50 and MaxHealth 1000 the width is 20 + 50 = 70, capped
    // at maximumWidth 100.
    transform.GetComponent<RectTransform>().sizeDelta = new Vector2(width, absoluteHeight);

    TxtHPs.gameObject.SetActive(showHPText);
    TxtLevel.text = entity.Model.EntityConfig.Level.ToString();

    // Get the rect transforms.
    ParentRectTrans = transform.parent as RectTransform;
    ThisRectTrans = transform as RectTransform;

    Player player = null;
    if (Level.Instance != null)
    {
      player = Level.Instance.GetPlayerForSlot(entity.Model.PlayerSlotBelongingTo);
    }

    // Lights the icon for the hero stage this unit belongs to; ImgHeroUnitIconsPerStage must have
    // an entry for each stage index.
    if (player != null && player.HeroMechanic.StringEqualsAnyHeroUnitId(entity.EntityId))
    {
      int index = player.HeroMechanic.HeroUnitIdsPerStage.FindIndex(x => x == entity.EntityId);
      ImgHeroUnitIconsPerStage[index].gameObject.SetActive(true);
    }

    ProjectedCamera = specifiedCam;
    if (ProjectedCamera == null)
    {
      ProjectedCamera = Camera.main;
    }

    // Units without a shield hide the shield bar; UpdateFillForEntity then skips it, which also
    // avoids dividing by a zero MaxShield.
    if(ObservedEntity.Model.MaxShield <= 0)
    {
      ShieldFillbar.gameObject.SetActive(false);
    }

    // Update the position on the screen.
    UpdatePosition();

    // Setup the low frame rate updating.
    Updater = new TimedUpdater();
    // Health text and fill refresh every 0.25 seconds at most; a random start spreads bars across
    // frames.
    Updater.Setup(0.25f, TimedUpdate, TimedUpdater.RNGType.UnityRandom);
  }

  private void HandleGenericDataValueChanged(string valName)
  {
    if (valName == "InWindwalk") {
      bool inWindwalk = ObservedEntity.Model.GenericData.GetBool("InWindwalk");
      // Units in windwalk hide their bar from the opponent but stay visible to their owner.
      bool visible = (!inWindwalk || ObservedEntity.Model.PlayerSlotBelongingTo == GameManager.Instance.LocalPlayerFaction);
      this.gameObject.SetActive(visible);
    }
  }

  /// <summary>
  /// Updates the fill bar and handles some healthbar exclusive functionality.
  /// </summary>
  protected override void UpdateFillBar()
  {
    // Drives the timed updater from the fill bar's own per-frame update.
    Updater.Update();
    base.UpdateFillBar();

    // Buildings do not move, so their position is only refreshed once the match is over.
    if (isBuilding && Level.Instance.CurrentGameState != MatchState.Over)
    {
      return;
    }

    // Update the position on the screen.
    UpdatePosition();
  }

  /// <summary>
  /// Called every few frames for ui updates that are not done every frame.
  /// </summary>
  private void TimedUpdate()
  {
    // Update the TXT if the value actually changed.
    if (ValueChanged)
    {
      // Health changes only set a flag; the bar catches up on the next timed tick, so many hits in
      // one interval cause one refresh.
      UpdateFillForEntity();
      ValueChanged = false;
    }
  }

  private string CreateHangarElementString(int amount) {
    string hangarTestString = string.Empty;
    for (int i = 0; i < amount; ++i) {
      hangarTestString += "I";
    }
    return hangarTestString;
  }

  /// <summary>
  /// Event Handler for a change to the observed entities health.
  /// </summary>
  private void HandleHealthChanged(Entity entity, float oldValue, float newValue, bool selfAfflicted)
  {
    // Set the flag so that the healthbar will update its values when updates are requested.
    ValueChanged = true;
  }

  /// <summary>
  /// Updates the colors of the healthbar.
  /// </summary>
  public void UpdateColor(PlayerSlot currentSlot)
  {
    // Determine the color of the healthbar depending on ally / enemy or neutral slot.
    Color col = Color.red;
    localSlot = currentSlot;

    // Falls back to Player1 as the local side when no GameManager exists.
    PlayerSlot localPlayerSlot = PlayerSlot.Player1;
    if(GameManager.Instance != null)
      localPlayerSlot = GameManager.Instance.LocalPlayerFaction;

    if (currentSlot == localPlayerSlot)
    {
      col = Color.green;
    }
    else if (currentSlot == PlayerSlot.Neutral)
    {
      col = Color.yellow;
    }

    // Set the color for the healthbar overlay and the system bar.
    healthbar.color = col;
    // The background uses the same hue at 40% opacity.
    col.a = 0.4f;

    healthbarBG.color = col;
  }

  /// <summary>
  /// Hides or shows the health bar.
  /// </summary>
  private void UpdateHealthBarVisibility(bool newState)
  {
    gameObject.SetActive(newState);
  }

  /// <summary>
  /// Updates the currentvalue of the structure and causes the healthbar to restart its fill animation.
  /// </summary>
  private void UpdateFillForEntity()
  {
    // Set the max and current values.
    MaxValue = ObservedEntity.Model.MaxHealth;
    // MaxValue is set before CurrentValue so the base fill bar sees the new range first.
    CurrentValue = ObservedEntity.Model.CurrentHealth.AsFloat();
    TxtHPs.text = ObservedEntity.Model.CurrentHealth.ToString();

    // Set shield Values.
    if(ShieldFillbar.gameObject.activeSelf)
    {
      ShieldFillbar.value = ObservedEntity.Model.CurrentShield.AsFloat() / ObservedEntity.Model.MaxShield;
    }

    // Update the change visually.
    UpdateFill();
  }

  /// <summary>
  /// Called when the observed entities send off a destroyed event.
  /// </summary>
  private void HandleEntityDestroyed(Entity destroyedEntity)
  {
    // Bars with other destroy types stay alive and subscribed after the entity dies.
    if (DestroyType == HPBarDestroyType.WithEntity)
    {
      // Destroy the hp bar.
      destroyedEntity.Model.OnCurrentHealthUpdated -= HandleHealthChanged;
      destroyedEntity.Model.OnPositionChanged -= UpdatePosition;
      destroyedEntity.Model.OnDestroyed -= HandleEntityDestroyed;
      destroyedEntity.Model.GenericData.OnValueChanged -= HandleGenericDataValueChanged;

      Updater.Destroy();
      IngameUI.Instance.RemoveHealthBar(this);
    }
  }



  /// <summary>
  /// Updates the screen position of the healthbar.
  /// </summary>
  public void UpdatePosition()
  {
    // Unity null check also catches an entity already destroyed.
    if (!ObservedEntity) return;
    Vector2 entityPos;
    if (ObservedEntity.Model.HPBarFollowsBody)
    {
      entityPos = ProjectedCamera.WorldToViewportPoint(ObservedEntity.Model.Body.transform.position);
    }
    else
    {
      entityPos = ProjectedCamera.WorldToViewportPoint(ObservedEntity.transform.position);
    }

    // Clamp the position to prevent out of bound healthbars.
    entityPos.x = Mathf.Clamp(entityPos.x, 0.005f, 0.98f);
    // Viewport coordinates are kept slightly inside 0..1 so bars of units off screen stay at the
    // edge.
    entityPos.y = Mathf.Clamp(entityPos.y, 0.005f, 0.98f);

    // Multiply by the canvas size.
    entityPos.x *= (IngameUI.Instance.Canvas.transform as RectTransform).rect.width;
    entityPos.y *= (IngameUI.Instance.Canvas.transform as RectTransform).rect.height;

    // Own units get the bar offset upward; other sides get it mirrored, scaled by 1.3 and raised
    // by the extra enemy heights.
    if (localSlot == GameManager.Instance.LocalPlayerFaction)
    {
      entityPos += Offset + ObservedEntity.Model.HPBarOffset;
    }
    else
    {
      entityPos.y += extraEnemyHeight;
      entityPos -= ((1.30f * Offset) + ObservedEntity.Model.HPBarOffset);
      entityPos.y += ObservedEntity.Model.extraEnemyHPHeight;
    }

    ThisRectTrans.anchoredPosition = entityPos;
  }
}
