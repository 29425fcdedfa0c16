using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Commander panel for one side: name, clan, trophies, win streak, hero energy, and hero unit
/// selection and dragging.
/// </summary>
public class HeroDisplayHandler : MonoBehaviour {

  // Reference to the player this display represents
  public PlayerClientType PlayerTypeRepresenting;

  // Point to update for the Hero-Percentage
  public Text heroPercentageTF;

  /// <summary>
  /// A reference to the Sprite for the hero Image
  /// </summary>
  public Image HeroSprite;

  /// <summary>
  /// A Reference to the sprite for the hero unit.
  /// </summary>
  public Image HeroUnitSprite;

  /// <summary>
  /// Animator for the filling of the bar
  /// </summary>
  public HeroEnergyBarsHandler HeroEnergyBarsHandler;

  /// <summary>
  /// AniamtorMapper to Animate the background of Hero-Display
  /// </summary>
  public Animator SelectAnimator;

  /// <summary>
  /// Representing PlayerName Text Field
  /// </summary>
  public Text PlayerName;

  /// <summary>
  /// Player Clan Name Text Field
  /// </summary>
  [SerializeField]
  private Text ClanNameTF;

  /// <summary>
  /// Player Clan Emblem Image Field
  /// </summary>
  [SerializeField]
  private Image ImgClanEmblem;

  /// <summary>
  /// Gameobject containing Emblem and clan name
  /// </summary>
  [SerializeField]
  public GameObject ClanGroup;

  /// <summary>
  /// Highlight shown when the hero unit is ready
  /// </summary>
  [SerializeField]
  private GameObject HeroUnitReadyHighlight;

  /// <summary>
  /// Player Trophies Text Field
  /// </summary>
  [SerializeField]
  private Text TrophiesDisplay;

  /// <summary>
  /// Player Trophies Display Icon
  /// </summary>
  public GameObject TrophiesIcon;

  private float HeroPercentage;

  // Player Instance Representing Color.
  private Player PlayerBelongingTo;

  /// <summary>
  /// If this is still active.
  /// </summary>
  private bool IsActive = true;

  /// <summary>
  /// Animator for showing and hiding itself
  /// </summary>
  public Animator VisStateAnimator;

  /// <summary>
  /// Gameobject containing Win streak length indicator
  /// </summary>
  public GameObject WinStreakGroup;
  /// <summary>
  /// Text Field showing win streak length
  /// </summary>
  public Text TxtWinStreakLength;
  /// <summary>
  /// Text Field showing win streak label
  /// </summary>
  public Text WinStreakLabel;

  /// <summary>
  /// If the hero unit is currently selected.
  /// </summary>
  public bool HeroUnitSelected;

  private void Start()
  {
    // Whenever there was a reset of the game this display must be reinitialized.
    Level.Instance.OnPlayersCreated += SetupForPlayer;

    if (ClanNameTF != null)
    {
      ClanNameTF.text = string.Empty;
    }
  }

  /// <summary>
  /// Setup hero display
  /// </summary>
  private void SetupForPlayer()
  {
    // Unsubscribes itself, so this setup runs once per subscription made in Start.
    Level.Instance.OnPlayersCreated -= SetupForPlayer;

    PlayerSlot playerSlot = PlayerSlot.Player1;

    // Link the hero display cthe player representing.
    if(PlayerTypeRepresenting == PlayerClientType.Local)
    {
      playerSlot = GameManager.Instance.LocalPlayerFaction;
    }
    else
    {
      // The opposing panel always shows the slot opposite the local player.
      playerSlot = Player.GetEnemySlotForSlot(GameManager.Instance.LocalPlayerFaction);
    }

    PlayerBelongingTo = Level.Instance.GetPlayerForSlot(playerSlot);

    MatchConfig matchConfig = GameManager.Instance.CurrentMatchConfig;

    bool usePvP = matchConfig.MatchMode == MatchMode.PvP;
    // Trophies and win streak only count for ranked multiplayer, so friendly, challenge and replay
    // matches are excluded.
    bool isMultiplayer = (matchConfig.MatchType == MatchType.MultiPlayer || matchConfig.MatchType == MatchType.MultiplayerVsNPC) && !matchConfig.IsFriendlyBattle && !matchConfig.IsChallengeMatch && !GameManager.Instance.CurrentMatchConfig.IsReplay;
    bool IsEnemy = PlayerBelongingTo.Slot == GameManager.Instance.LocalPlayerFaction ? false : true;

    if (PlayerName != null)
    {
      if(IsEnemy)
      {
        // Update PlayerName Representing Text based on who instance are we currently representing
        PlayerName.text = GameManager.Instance.CurrentMatchConfig.EnemyInfo.Name + " - " + PlayerBelongingTo.PlayerLevel;

        
        if (!usePvP)
        {
          ImgClanEmblem.gameObject.SetActive(false);
          ClanGroup.SetActive(false);
        }

        if (!isMultiplayer)
        {
          TrophiesDisplay.gameObject.SetActive(false);
          TrophiesIcon.SetActive(false);
        }
        else
        {
          TrophiesDisplay.text = GameManager.Instance.CurrentMatchConfig.EnemyInfo.Trophies.ToString();
        }

        string ClanName = string.Empty;
        int ClanEmblemId = -1;
        if (GameManager.Instance.CurrentMatchConfig.EnemyInfo.ClanInfo != null)
        {
          ClanName = GameManager.Instance.CurrentMatchConfig.EnemyInfo.ClanInfo.ClanName;
          ClanEmblemId = GameManager.Instance.CurrentMatchConfig.EnemyInfo.ClanInfo.ClanEmblemId;
        }

        if (matchConfig.MatchMode != MatchMode.PvP)
        {
          ClanNameTF.text = string.Empty;
        }
        else
        {
          // A PvP opponent with no clan name shows a localized placeholder.
          if (ClanName == null || ClanName == string.Empty)
          {
            ClanName = StringUtility.GetLocalizedString("ingame_noClan");
          }

          ClanNameTF.text = ClanName;

          // Only positive emblem ids load a sprite; -1 means no clan info was given.
          if (ClanEmblemId > 0)
          {
            ImgClanEmblem.sprite = ClanData.GetClanEmblem(ClanEmblemId);
          }
        }

      }
      else
      {
        PlayerName.text = GameManager.Instance.LocalPlayerUserName + " - " + PlayerBelongingTo.PlayerLevel;
      }
    }

    // Update winstreak display
    int WinStreak = 0;
    if(IsEnemy)
    {
      WinStreak = GameManager.Instance.CurrentMatchConfig.EnemyInfo.WinStreakLength;
    }
    else
    {
      WinStreak = GameManager.Instance.CurrentMatchConfig.PlayerWinStreakBeforeMatch;
    }

    WinStreakGroup.SetActive(isMultiplayer);
    TxtWinStreakLength.text = WinStreak.ToString();
    
    // Initial values are pushed before subscribing so the panel is filled even if no energy change
    // event follows.
    SetHeroPercentage(PlayerBelongingTo.HeroEnergy);
    SetImages(PlayerBelongingTo.HeroId);

    // Setup energy bar animators.
    HeroEnergyBarsHandler.Setup(PlayerBelongingTo);

    // Subscribe to the incoming event of changing hero energy.
    PlayerBelongingTo.OnHeroEnergyChanged += SetHeroPercentage;
    Level.Instance.OnGameStateChanged += HandleGameStateChanged;
  }

  private void HandleGameStateChanged(MatchState newState)
  {
    if (newState == MatchState.Over && HeroUnitReadyHighlight != null)
    {
      HeroUnitReadyHighlight.SetActive(false);
    }
  }

  /// <summary>
  /// Set hero display images for given player
  /// </summary>
  private void SetImages(string id)
  {
    // Throws if the hero id is not in the commander dictionary.
    CommanderData commanderData = GlobalAppData.instance.commanderDataDictionary[id];
    if (HeroSprite != null)
    {
      HeroSprite.sprite = GlobalAppData.instance.GetUnitIcon(commanderData.uniqueID + "_ingame", false);
      HeroSprite.gameObject.SetActive(true);
    }

    HeroUnitSprite.sprite = GlobalAppData.instance.GetUnitIcon(commanderData.heroUnitInstanceID, false);
    HeroUnitSprite.gameObject.SetActive(true);
  }

  /// <summary>
  /// Called whenever there is change to the hero energy of the player affiliated with this hero display.
  /// </summary>
  private void SetHeroPercentage(float set)
  {
    // Hidden panels skip updates; SetActivation pushes the current energy when showing again.
    if (!IsActive) { return; }

    if (heroPercentageTF != null)
    {
      heroPercentageTF.text = set.ToString("F1") + " %";
    }

    // Determine if the animator should switch to the full hero energy state.
    if (HeroUnitReadyHighlight != null)
    {
      // Highlight shows only at exactly 100, so values just below never light it.
      HeroUnitReadyHighlight.SetActive(set == 100f);
    }
  }

  public void OnHeroUnitClicked()
  {
    PlayerDeckInputHandler.Instance.HeroDisplayClicked();
  }

  public void ToggleHeroUnitSelectState()
  {
    // If not at stage 3 for hero unit, abort.
    int stage = PlayerBelongingTo.HeroUnitStage;
    // Stage 0 means no hero unit is available, so selection is ignored.
    if (stage == 0)
    {
      return;
    }

    // Toggle the select state.
    SetHeroUnitSelectState(!HeroUnitSelected);

    if (HeroUnitSelected)
    {
      // Send the event that a hero unit was selected.
      Level.Instance.SelectCardForLocalPlayer(PlayerBelongingTo.HeroMechanic.HeroUnitForCurrentStage);
    }
    else
    {
      Level.Instance.ClearSelectedCardsByLocalPlayer();
    }
  }

  public void OnHeroUnitDragged()
  {
    PlayerDeckInputHandler.Instance.HeroDisplayDragged();
  }

  public void StartDraggingHeroUnit()
  {
    if (!PlayerBelongingTo.CanPlayHeroUnit)
    {
      return;
    }

    // Any selected hand cards are dropped so only the hero unit is carried by the drag.
    if(PlayerCardsHandler.Instance.SelectedCardsCount > 0)
    {
      Level.Instance.ClearSelectedCardsByLocalPlayer();
      PlayerCardsHandler.Instance.DeselectAllCards();
    }

    // Make sure to reset if it was selected before.
    Level.Instance.ClearSelectedCardsByLocalPlayer();

    // Add new entitymodel to displaying what it would look like.
    string unitId = PlayerBelongingTo.HeroMechanic.HeroUnitForCurrentStage;
    // Adds a preview entity to the hand under the current stage's unit id, with zero as the cost
    // argument.
    Level.Instance.AddEntityForPlayerInHand(unitId, unitId, 0, PlayerBelongingTo.Slot);

    // Adjust card screen position.
    Vector3 pos = IngameUI.Instance.Canvas.worldCamera.WorldToScreenPoint((HeroUnitSprite.transform.position));
    InputHandler.Instance.StartDragging(pos);

    // Set the screen positions to give to the drag card to snap after dragging.
    CardDragHandler.Instance.RegisterDragCardObj(HeroUnitSprite.gameObject, DragDistanceType.Short);
    // When the drag ends, the current stage's unit id is returned to the drag handler.
    CardDragHandler.Instance.StopDragCallback = DraggingStoppedCallback;
  }

  private string DraggingStoppedCallback()
  {
    return PlayerBelongingTo.HeroMechanic.HeroUnitForCurrentStage;
  }

  public void DeselectHeroUnit()
  {
    SetHeroUnitSelectState(false);
  }

  public void OnPointerDown()
  {
    PlayerDeckInputHandler.Instance.HeroDisplayPointerDown();
    Debug.Log("OnPointerDown HeroDIsplay");
    // Hand card input stays locked after this press; this code never releases it.
    PlayerCardsHandler.Instance.LockHandlingInputs = true;
  }

  /// <summary>
  /// Sets the select state of this hero display. Will prompt the selected animation.
  /// </summary>
  private void SetHeroUnitSelectState(bool newState)
  {
    if (!IsActive) { return; }

    // Set the ui reflected state
    if (SelectAnimator.gameObject.activeInHierarchy)
    {
      SelectAnimator.SetBool("Selected", newState);
    }

    // Set a local flag so that later in the update the mana bar will no more update if not needed.
    HeroUnitSelected = newState;
  }

  /// <summary>
  /// Handles showing and hiding this hero display.
  /// </summary>
  public void SetActivation(bool newActivationState)
  {
    // Update the visual state.
    VisStateAnimator.SetBool("on", newActivationState);

    HeroEnergyBarsHandler.SetActivation(newActivationState);

    // Set after the energy bars so both stop updating together; reactivation refreshes the
    // percentage afterwards.
    IsActive = newActivationState;

    if(ClanNameTF != null) 
    {
      ClanNameTF.gameObject.SetActive(newActivationState);
    }

    if (PlayerName != null)
    {
      PlayerName.gameObject.SetActive(newActivationState);
    }

    // Update some additional things if we are re-activating.
    if(newActivationState)
    {
      SetHeroPercentage(PlayerBelongingTo.HeroEnergy);
    }
  }
}
