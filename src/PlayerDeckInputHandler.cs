/*
 * Arbitrates between the local hero display and the hand cards. It remembers which of the two is
 * selected and turns a click elsewhere into a drag of that element. A pointer-down on a card or
 * the hero raises LockHandlingInputs so the global click from the same touch is skipped, and the
 * click callbacks lower it again. Replay mode stops the click and touch handlers, and an active
 * drag stops the card and hero callbacks.
 */
using System.Collections.Generic;
using UnityEngine;
using TrueSync;


public class PlayerDeckInputHandler : MonoBehaviour
{
    public enum DeckElementSelectState { None, HeroUnit, HandCard }

    /// <summary>
    /// Set in Awake; PlayerCardsHandler reaches this component through it.
    /// </summary>
    public static PlayerDeckInputHandler Instance;

    public HeroDisplayHandler LocalPlayerHeroDisplayHandler;
    public PlayerCardsHandler LocalPlayerCardsHandler;

    /// <summary>
    /// Raised by the two pointer-down callbacks and lowered only by the two click callbacks.
    /// </summary>
    bool LockHandlingInputs = false;
    DeckElementSelectState DeckCardSelectState;

    void Awake()
    {
        Instance = this;
    }

	// Use this for initialization
	void Start ()
    {
        InputHandler.Instance.OnClicked += HandleClick;
        DeckCardSelectState = DeckElementSelectState.None;

        Level.Instance.OnCardsPlayedSuccessfull += HandleCardsPlayed;
        
    }
	
	void Update ()
    {
    }

    private void HandleClick(TSVector ignorePos)
    {
        if (GameManager.Instance.CurrentMatchConfig.MatchMode == MatchMode.Replay) { return; }
        // kill any input handling if one entity is controlling 
        if (LockHandlingInputs == true) { return; }
        

        switch (DeckCardSelectState)
        {
            // A click away with the hero selected deselects it, then starts dragging the hero
            // unit.
            case DeckElementSelectState.HeroUnit:
                LocalPlayerHeroDisplayHandler.DeselectHeroUnit();
                DeckCardSelectState = DeckElementSelectState.None;
                HeroDisplayDragged();
                break;
            case DeckElementSelectState.HandCard:
                // -1 makes PlayerCardsHandler drag whichever card is selected, and
                // DraggedCardLeftDeck is then set for this drag.
                PlayerCardDragged(-1);
                CardDragHandler.Instance.DraggedCardLeftDeck = true;
                break;
            case DeckElementSelectState.None:
                //nothing to deselect 
                break;
            default:
                break;
        }
    }


    // timings of Touch up - tigger down - callback ... NOT fully lock input any more
    #region Touch Input Callbacks
    public void HeroDisplayClicked()
    {
        if (GameManager.Instance.CurrentMatchConfig.MatchMode == MatchMode.Replay) { return; }
        if (CardDragHandler.Instance.IsCurrentlyDragging) { return; }

        LocalPlayerCardsHandler.DeselectAllCards();


        LocalPlayerHeroDisplayHandler.ToggleHeroUnitSelectState();
        // Follows the hero's state after the toggle, so a second click returns to None.
        DeckCardSelectState = LocalPlayerHeroDisplayHandler.HeroUnitSelected ? DeckElementSelectState.HeroUnit : DeckElementSelectState.None;


        LockHandlingInputs = false;
    }

    public void HeroDisplayDragged()
    {
        if (GameManager.Instance.CurrentMatchConfig.MatchMode == MatchMode.Replay) { return; }
        if (CardDragHandler.Instance.IsCurrentlyDragging) { return; }

        LocalPlayerCardsHandler.DeselectAllCards();
        LocalPlayerHeroDisplayHandler.StartDraggingHeroUnit();
    }

    public void PlayerCardClicked(int selectedCardPos)
    {
        if (GameManager.Instance.CurrentMatchConfig.MatchMode == MatchMode.Replay) { return; }
        if (CardDragHandler.Instance.IsCurrentlyDragging) { return; }

        LocalPlayerHeroDisplayHandler.DeselectHeroUnit();

        // Select and check for if it is selected 
        var cardIsSelected = LocalPlayerCardsHandler.SelecCardForPlayer(selectedCardPos);
        // Mirrors the toggle result, so deselecting a card returns to None.
        DeckCardSelectState = cardIsSelected ? DeckElementSelectState.HandCard : DeckElementSelectState.None;

        LockHandlingInputs = false;
    }

    public void PlayerCardDragged(int pos)
    {
        if (GameManager.Instance.CurrentMatchConfig.MatchMode == MatchMode.Replay) { return; }
        if (CardDragHandler.Instance.IsCurrentlyDragging) { return; }

        LocalPlayerHeroDisplayHandler.DeselectHeroUnit();
        LocalPlayerCardsHandler.StartDraggingPlayerCard(pos);
    }

    public void PlayerCardsPointerDown()
    {
        LockHandlingInputs = true;
    }

    public void HeroDisplayPointerDown()
    {
        LockHandlingInputs = true;
    }
    #endregion




    private void HandleCardsPlayed(System.Collections.Generic.List<string> arg1, int arg2)
    {
        // Any successful play resets to None, matching the deselection in PlayerCardsHandler.
        DeckCardSelectState = DeckElementSelectState.None;
    }
}
