/*
 * Drives the local player's on-screen hand. Once Level reports that players exist, it builds a
 * deck from the profile's current hand and shows each hand slot of a PlayerDeckHandler cycle on an
 * IngameCardHandler. While the match runs, it refreshes the cards' energy overlays every frame.
 * Clicks and drags pass through PlayerDeckInputHandler and come back here to toggle selection or
 * to start a drag that places an in-hand entity in Level. SelectedCards carries the dragged card's
 * id until Level's success callback cycles that card out. A debug mode instead shows one card per
 * active unit and skips the deck.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using TrueSync;
using UnityEngine.UI;
using UnityEngine.Events;

public class PlayerCardsHandler : MonoBehaviour
{
    // Constants
    private const string LOG_TAG = "PlayerCardsHandler";

    // Static
    private static PlayerCardsHandler _instance;
    /// <summary>
    /// Awake overwrites the backing field, so the component that awoke last is the one returned.
    /// </summary>
    public static PlayerCardsHandler Instance { get { return _instance; } }

    // Properties
    public List<IngameCardHandler> CardHandlers;
    public IngameCardHandler PreviewCardHandler;
    public bool IsDebugHandler;

    // Debug cards 
    public GameObject CardPrefabDebug;
    public RectTransform DebugCardHandlerParent;

    // association
    private Player PlayerBeloningTo;
    private PlayerDeckHandler PlayerDeckHandler;

    /// <summary>
    /// Holds at most one id, because every add here follows a Clear. It stays null until Start
    /// (debug mode) or InitializeDeckHandler creates it, which is why several methods test it for
    /// null.
    /// </summary>
    private List<string> SelectedCards;

    private bool LimitUsableCards;
    /// <summary>
    /// Hand slot indices into CardHandlers, not card ids. They are only consulted while
    /// LimitUsableCards is true.
    /// </summary>
    private List<int> CardsAllowedToPlay;

    public bool LockHandlingInputs = false;

    /// <summary>
    /// Starts at -1 so the first pre-increment in getNextAvailableCard reads unit index 0.
    /// </summary>
    private int debugUnitCounter = -1;
    private List<string> DebugCards = new List<string>();

    public int SelectedCardsCount { get { return SelectedCards.Count; } }

    public Animator VisStateAnimator;

    [SerializeField]
    Text nextCardTF;

    #region init and general methods
    /// <summary>
    /// Counts Overtime as running too, so overlays keep updating after regular time.
    /// </summary>
    private bool GameIsRunning { get { return Level.Instance.CurrentGameState == MatchState.Running || Level.Instance.CurrentGameState == MatchState.Overtime; } }
    /// <summary>
    /// The handlers whose overlays Update refreshes. SetupCardHandlers and SetLimitPlayableCards
    /// rebuild it with either every handler or only the allowed slots, and it is null until one of
    /// them runs.
    /// </summary>
    private List<IngameCardHandler> HandlersCurrentlyAllowed;
    
    public List<string> PlayerDeck { get { return PlayerDeckHandler.PlayerDeck; } }
    /// <summary>
    /// Builds a fresh list of active unit ids, in GlobalAppData order, on every read.
    /// </summary>
    private List<string> AllPossibleCards
    {
        get
        {
            var allActiveUnitData = GlobalAppData.instance.units.FindAll(x => x.bActive == true);
            var allActiveUnitDataIds = new List<string>();
            allActiveUnitData.ForEach(x => allActiveUnitDataIds.Add(x.uniqueID));
            return allActiveUnitDataIds;
        }
    }

    void Awake()
    {
        _instance = this;
    }

    // Use this for initialization
    void Start()
    {
        // Returning here also skips the Level subscriptions, so this component never sets up or
        // updates a hand.
        if(GlobalAppData.instance == null || (GlobalAppData.instance.status != GlobalAppData.DataStatus.Ready))
        {
            Debug.LogError("PlayerCardsHandler: GlobalAppData either not initialized or not finished preparing.");
            return;
        }

        if (nextCardTF != null)
        {
            nextCardTF.text = StringUtility.GetLocalizedString("ingame_next");
        }

        // SetupForPlayer builds the deck once players exist. The success and failure events later
        // cycle or deselect the pending card.
        Level.Instance.OnPlayersCreated += SetupForPlayer;
        Level.Instance.OnCardsPlayedSuccessfull += HandleCardsPlayed;
        Level.Instance.OnCardsPlayedUnsuccessfull += HandleCardsUnableToPlay;

        if (IsDebugHandler)
        {
            CardHandlers = new List<IngameCardHandler>();
            // The bound is the total unit count, but getNextAvailableCard skips inactive units and
            // returns null once exhausted, so only active units get a debug card.
            for (int i = 0; i < GlobalAppData.instance.units.Count; i++)
            {
                unitData newDebugCard = getNextAvailableCard();
                if (newDebugCard != null)
                {
                    GameObject debugCardAnchor = Instantiate(CardPrefabDebug);
                    debugCardAnchor.transform.SetParent(DebugCardHandlerParent);
                    debugCardAnchor.transform.localScale = Vector3.one;
                    IngameCardHandler cardHandlerComponent = debugCardAnchor.GetComponentInChildren<IngameCardHandler>();
                    CardHandlers.Add(cardHandlerComponent);
                    EventTrigger trigger = debugCardAnchor.AddComponent<EventTrigger>();
                    EventTrigger.Entry entry = new EventTrigger.Entry();
                    entry.eventID = EventTriggerType.Drag;
                    // A per-iteration copy, so each listener captures its own position instead of
                    // the shared loop variable.
                    int cardPos = i;
                    entry.callback.AddListener((eventData) => { DebugCardDragged(cardPos); });
                    trigger.triggers.Add(entry);
                    cardHandlerComponent.SetupForData(GetCardSetupInfoForUnitData(GlobalAppData.instance.unitsDictionary[newDebugCard.uniqueID]));
                }

            }



            SelectedCards = new List<string>();
            
        }

    }


    /// <summary>
    /// Yields twice, so the callback runs two frames after the coroutine starts.
    /// </summary>
    IEnumerator Co_WaitOneFrameBeforeExecute(System.Action callback)
    {
        yield return 0;
        yield return 0;
        callback();
    }

    /// <summary>
    /// Recurses past inactive units and appends each returned id to DebugCards. Example: units [A
    /// active, B inactive, C active] give A, then C, then null.
    /// </summary>
    unitData getNextAvailableCard()
    {
        debugUnitCounter++;
        if(debugUnitCounter >= GlobalAppData.instance.units.Count) { return null; }
        var card = GlobalAppData.instance.units[debugUnitCounter];

        if(card.bActive == true)
        {
            DebugCards.Add(card.uniqueID);
            return card;
        }
        else return getNextAvailableCard();
    }

    // Gets called when the Deck handler should be initialized
    public void InitializeDeckHandler()
    {
        // A new deck handler replaces any previous one and its cycle.
        PlayerDeckHandler = new PlayerDeckHandler();
        var playerDeck = new List<string>();
        // Null or empty slots in the profile hand are skipped, so they never become cards.
        GlobalAppData.instance.playerProfile.hands[GlobalAppData.instance.playerProfile.currentHand].unitIDs.ForEach(
          delegate (string unitID)
          {
              if (unitID != null && unitID != string.Empty)
              {
                  playerDeck.Add(unitID);
              }
          }
         );
        HandData handData = GlobalAppData.instance.playerProfile.hands[GlobalAppData.instance.playerProfile.currentHand];
        if(handData.specialUnitID !=null && handData.specialUnitID != string.Empty)
        {
            playerDeck.Add(GlobalAppData.instance.playerProfile.hands[GlobalAppData.instance.playerProfile.currentHand].specialUnitID);
        }

        // Hand size equals the number of card handlers. The first CardHandlers.Count cycle entries
        // fill the slots and the next one is the preview, so the deck needs more ids than there
        // are handlers.
        PlayerDeckHandler.Setup(playerDeck, playerDeck.Count, CardHandlers.Count);

        SelectedCards = new List<string>();
        SetupCardHandlers();
    }

    public void ShuffleCards()
    {
        PlayerDeckHandler.ShuffleCards();
        SelectedCards = new List<string>();
        SetupCardHandlers();
    }

    private void SetupForPlayer()
    {
        // Needed for energy in Update and for the last played entity that CopyLastCard cards read.
        PlayerBeloningTo = Level.Instance.GetPlayerForSlot(GameManager.Instance.LocalPlayerFaction);

        if(IsDebugHandler == false)
        {
            InitializeDeckHandler();
        }


    }

    // Update is called once per frame
    void Update()
    {
        // Debug mode never updates overlays.
        if (GameIsRunning == false || IsDebugHandler == true) { return; }


        UpdateCardHandlers();


    }

    private void UpdateCardHandlers()
    {

        foreach (var handler in HandlersCurrentlyAllowed)
        {
            // Cards outside the allowed set are not touched here, so they keep the 0 fill
            // SetLimitPlayableCards gave them.
            handler.SetOverlayFillByEnergyAmount(PlayerBeloningTo.CurrentEnergyPoints);
        }

    }

    /// <summary>
    /// Slot i shows PlayerHand[i]; each read of PlayerHand builds a new range from the cycle. The
    /// allowed list is rebuilt afterwards so it points at the current handlers.
    /// </summary>
    private void SetupCardHandlers()
    {
        for (int i = 0; i < CardHandlers.Count; i++)
        {
            var currentHandler = CardHandlers[i];
            var cardSetupInfo = GetCardSetupInfoForUnitData(GlobalAppData.instance.unitsDictionary[PlayerDeckHandler.PlayerHand[i]]);
            currentHandler.SetupForData(cardSetupInfo);
        }
        if (PreviewCardHandler != null)
        {
            CardSetupInfo cardSetupInfo = GetCardSetupInfoForUnitData(GlobalAppData.instance.unitsDictionary[PlayerDeckHandler.PreviewedCard]);
            PreviewCardHandler.SetupForData(cardSetupInfo);
        }

        HandlersCurrentlyAllowed = new List<IngameCardHandler>();
        if (LimitUsableCards)
        {
            // Built from stored slot indices, so after a cycle the allowed set follows positions,
            // not card ids.
            CardsAllowedToPlay.ForEach(allowedIndex => HandlersCurrentlyAllowed.Add(CardHandlers[allowedIndex]));

        }
        else
        {
            CardHandlers.ForEach(x => HandlersCurrentlyAllowed.Add(x));
        }

    }

    /// <summary>
    /// Uses the collection's skin index, or 0 when the unit has no collection entry, and always
    /// config level 1.
    /// </summary>
    private CardSetupInfo GetCardSetupInfoForUnitData(unitData unitData)
    {
        var skinIndex = 0;
        var playerCardCollection = GlobalAppData.instance.playerProfile.cardCollection;
        bool foundCardCollectionEntry = playerCardCollection.ContainsKey(unitData.uniqueID);
        if (foundCardCollectionEntry)
        {
            skinIndex = playerCardCollection[unitData.uniqueID].skinIndex;
        }

        var setupInfo = new CardSetupInfo()
        {
            Config = EntityConfig.GetConfigForUnitId(unitData.uniqueID, 1, skinIndex),
            ExtraCost = 0,
            OverlayType = CardOverlayType.None,
            UpdateWithLastEntity = false
        };

        
        switch(setupInfo.Config.InHandAbility)
        {
            case InHandAbilityType.CopyLastCard:

                // PlayerBeloningTo is unset before players are created and always in debug mode,
                // so in those cases the card shows its own config.
                if(PlayerBeloningTo != null)
                {
                    var configExists = PlayerBeloningTo.LastEntityPlayedInfo != null;
                    // With nothing played yet, Config becomes null and
                    // CreateEntityInHandForCardPos places nothing. ExtraCost adds this card's own
                    // cost on top of the copied unit.
                    setupInfo.Config = configExists ? EntityConfig.GetConfigForUnitId(PlayerBeloningTo.LastEntityPlayedInfo.UniqueID, 1, PlayerBeloningTo.LastEntityPlayedInfo.SkinIndex) : null;
                    setupInfo.ExtraCost = unitData.cost;
                    setupInfo.OverlayType = CardOverlayType.DimensionalMirror;
                    setupInfo.UpdateWithLastEntity = true;
                }

                break;
            case InHandAbilityType.None:
            default:
                // None shares this branch with default, so the warning fires only for ability
                // values other than None and CopyLastCard.
                if(setupInfo.Config.InHandAbility != InHandAbilityType.None)
                {
                    Debug.LogWarning("PlayerCardsHandler: Undefined InHandAbility: " + setupInfo.Config.InHandAbility.ToString());
                }
                break;
        } 

        return setupInfo;
    }
    #endregion



    #region Interaction Handling

    // Handles interactions before input handling
    public void CardClicked(int selectedCardPos)
    {
        Debug.Log("Card is clicked");
        PlayerDeckInputHandler.Instance.PlayerCardClicked(selectedCardPos);
        // Runs even if the input handler ignored the click or the toggle deselected the card, so
        // the clicked id ends up as the only entry.
        SelectedCards.Clear();
        SelectedCards.Add(PlayerDeckHandler.PlayerHand[selectedCardPos]);
    }

    /// <summary>
    /// An allowed slot is toggled, and the result is mirrored into Level as either this card's id
    /// or a cleared selection. A disallowed slot returns false and leaves selection untouched.
    /// </summary>
    public bool SelecCardForPlayer(int selectedCardPos)
    {
        // reject when limit applies and the card is not in the allowed list
        if (LimitUsableCards && CardsAllowedToPlay.Contains(selectedCardPos) == false)
        {
            return false;
        }

        // Toggle select state and return whether we are selecting the card or deselected it
        bool isCardStillSelected = UpdateSelectForCardAtPos(selectedCardPos);
        if (isCardStillSelected)
        {
            Level.Instance.SelectCardForLocalPlayer(PlayerDeckHandler.PlayerHand[selectedCardPos]);
        }
        else
        {
            Level.Instance.ClearSelectedCardsByLocalPlayer();
        }

        return isCardStillSelected;
    }
    public void SetVisState(bool newPlayerHandVisState)
    {
        // The Animator bool "on" carries the shown/hidden state of the hand.
        VisStateAnimator.SetBool("on", newPlayerHandVisState);
    }

    // UNDEBUG
    public void DebugCardClicked(int selectedCardPos)
    {
        Level.Instance.SelectCardForLocalPlayer(DebugCards[selectedCardPos]);
    }

    /// <summary>
    /// The target slot takes the inverse of its current state, and every other slot is forced off.
    /// Example: slot 2 selected, clicking 2 turns all off and returns false; clicking 1 turns 1 on,
    /// 2 off and returns true.
    /// </summary>
    private bool UpdateSelectForCardAtPos(int selectedCardPos)
    {
        bool isCurrentlySelected = true;
        for (int i = 0; i < CardHandlers.Count; i++)
        {
            var currentHandler = CardHandlers[i];
            var updateState = i == selectedCardPos && currentHandler.CurrentCardSelectState != (i == selectedCardPos);
            if (i == selectedCardPos) { isCurrentlySelected = updateState; }
            currentHandler.SetSelectState(updateState);
        }

        SelectedCards.Clear();
        if (isCurrentlySelected) { SelectedCards.Add(PlayerDeckHandler.PlayerHand[selectedCardPos]); }

        return isCurrentlySelected;
    }

    public void DeselectAllCards()
    {
        // The null check covers calls before SelectedCards is created.
        if (SelectedCards != null) { SelectedCards.Clear(); }

        for (int i = 0; i < CardHandlers.Count; i++)
        {
            var currentHandler = CardHandlers[i];
            currentHandler.SetSelectState(false);
        }
    }

    private void UseUpCardWithId(string selectedCardId)
    {
        // The deck handler sends the played card to the back of the cycle and moves the preview
        // into its slot. SetupCardHandlers then redraws every slot and the preview.
        PlayerDeckHandler.HandleCardPlayed(selectedCardId);
        SetupCardHandlers();

        if (LimitUsableCards)
        {
            // Overlays are reset after the redraw because Update only refreshes the allowed
            // handlers.
            CardHandlers.ForEach(x => x.SetOverlayFillByEnergyAmount(0f));
        }
    }
    #endregion

    #region Input Handling
    public void CardDragged(int pos)
    {
        PlayerDeckInputHandler.Instance.PlayerCardDragged(pos);
    }

    public void StartDraggingPlayerCard(int pos)
    {
        // -1 means drag the currently selected card; PlayerDeckInputHandler sends it on a click
        // away from the hand. With nothing selected there is nothing to drag.
        if (pos == -1)
        {
            if (SelectedCards.Count == 0) { return; }

            // Maps the selected id back to its current hand slot.
            pos = GetPosForCardId(SelectedCards[0]);
        }

        // reject when limit applies and the card is not in the allowed list
        if (LimitUsableCards && CardsAllowedToPlay.Contains(pos) == false)
        {
            return;
        }

        // Clears any tap selection, both in Level and visually. This also empties SelectedCards,
        // which CreateEntityInHandForCardPos refills below.
        if (SelectedCards.Count > 0)
        {
            Level.Instance.ClearSelectedCardsByLocalPlayer();
            DeselectAllCards();
        }

        // The drag starts at the card's screen position, projected through the UI canvas's world
        // camera.
        var startPos = IngameUI.Instance.Canvas.worldCamera.WorldToScreenPoint(CardHandlers[pos].transform.position);
        InputHandler.Instance.StartDragging(startPos);

        var cardObj = CardHandlers[pos];
        CardDragHandler.Instance.RegisterDragCardObj(cardObj.gameObject, DragDistanceType.Short);

        // Must come after DeselectAllCards, because it re-adds the dragged id that
        // HandleCardsPlayed later uses to cycle the card.
        CreateEntityInHandForCardPos(pos);
    }

    private void CreateEntityInHandForCardPos(int selectedCardPos)
    {
        // Any missing dependency makes this a no-op, with no entity and no pending id.
        if(PlayerDeckHandler == null) { return; }
        if (GlobalAppData.instance == null) { return; }
        if (GameManager.Instance == null) { return; }
        if (SelectedCards == null) { return; }

        var unitId = PlayerDeckHandler.PlayerHand[selectedCardPos];


        var setupInfo = GetCardSetupInfoForUnitData(GlobalAppData.instance.unitsDictionary[unitId]);
        // A CopyLastCard card with nothing played yet has no config, so the drag places nothing.
        if (setupInfo.Config == null) { return; }
        Level.Instance.AddEntityForPlayerInHand(setupInfo.Config.UniqueID, setupInfo.Config.PrefabId, setupInfo.ExtraCost, GameManager.Instance.LocalPlayerFaction);
        SelectedCards.Clear();
        SelectedCards.Add(PlayerDeckHandler.PlayerHand[selectedCardPos]);
    }

    // UNDEBUG
    public void DebugCardDragged(int pos)
    {
        // Ignored while another drag is active.
        if (CardDragHandler.Instance.IsCurrentlyDragging) { return; }

        InputHandler.Instance.SetDragging(true);

        var debugCardObj = CardHandlers[pos];
        // Debug cards are dragged by their anchor, the parent that carries the EventTrigger.
        CardDragHandler.Instance.RegisterDragCardObj(debugCardObj.transform.parent.gameObject, DragDistanceType.Short);
        CreateDebugEntityInHandForCardPos(pos);
    }
    private void CreateDebugEntityInHandForCardPos(int selectedCardPos)
    {
        string cardName = DebugCards[selectedCardPos];
        var setupInfo = GetCardSetupInfoForUnitData(GlobalAppData.instance.unitsDictionary[cardName]);
        if (setupInfo.Config == null) { return; }
        Level.Instance.AddEntityForPlayerInHand(cardName, setupInfo.Config.UniqueID, setupInfo.ExtraCost, GameManager.Instance.LocalPlayerFaction);
    }
    #endregion

    #region Callbacks
    private void HandleCardsPlayed(List<string> _, int level)
    {
        // With no pending id, a successful play cycles nothing.
        if (SelectedCards == null || SelectedCards.Count == 0) { return; }

        // The event's id list is ignored; the pending id alone decides which card leaves the hand.
        UseUpCardWithId(SelectedCards[0]);
        DeselectAllCards();
    }

    private void HandleCardsUnableToPlay(bool ignoreBool)
    {
        // A failed play only clears selection, and the card stays in its slot.
        DeselectAllCards();
    }
    #endregion


    /// <summary>
    /// Example: [0, 2] zeroes every overlay, after which only slots 0 and 2 are refreshed by Update
    /// and accepted by SelecCardForPlayer and StartDraggingPlayerCard.
    /// </summary>
    public void SetLimitPlayableCards(bool newState, List<int> allowedCards)
    {
        LimitUsableCards = newState;
        CardsAllowedToPlay = allowedCards;
        HandlersCurrentlyAllowed = new List<IngameCardHandler>();
        if (LimitUsableCards)
        {
            CardHandlers.ForEach(x => x.SetOverlayFillByEnergyAmount(0f));
            foreach(int index in allowedCards)
            {
                HandlersCurrentlyAllowed.Add(CardHandlers[index]);
            }
        }
        else
        {
            CardHandlers.ForEach(x => HandlersCurrentlyAllowed.Add(x));
        }

    }

    /// <summary>
    /// The new cycle needs an entry per handler, plus the preview entry when a PreviewCardHandler
    /// is set.
    /// </summary>
    public void SetSpecificPlayerDeckCycle(List<string> cycle)
    {
        PlayerDeckHandler.SetPlayerDeckCycle(cycle);
        SetupCardHandlers();
    }

    #region Touch Handling
    // TOP Level Handler for all touch Handling of the player Cards and Hero - limits input to the current down element if necessary
    public void OnPointerDown()
    {
        PlayerDeckInputHandler.Instance.PlayerCardsPointerDown();
        // Makes the input handler skip the global click that this same touch produces.
        LockHandlingInputs = true;
    }

    private int GetPosForCardId(string cardId)
    {
        int pos = -1;
        // Scans the whole hand, so with duplicate ids the last matching slot wins. Returns -1,
        // with an error logged, when the id is absent.
        PlayerDeckHandler.PlayerHand.For((elementName, elementIndex) =>
        {
            if (elementName == cardId) { pos = elementIndex; }
        });
        if (pos == -1) { Debug.LogError("PlayerCardsHandler: There is no card in hand with id: " + cardId); }
        return pos;
    }
    #endregion
}
