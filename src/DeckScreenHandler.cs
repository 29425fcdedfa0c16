/*
 * Builds the deck-editing screen from two parts: the active deck's hand, shown through
 * handDisplay, and a scroller of card views listing owned cards first, then locked, special and
 * coming-soon cards. Initialise rebuilds both parts, while SoftInitialise only refreshes the card
 * views that already exist. Picking a scroller card opens the info popup, and its confirm callback
 * stores the card in selectedCard and switches to the selected-state UI. The next hand-slot click
 * writes that card into the active deck, saves it and rebuilds the scroller. Deck, collection and
 * unit lookups all go through the shared GlobalAppData.instance.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public class DeckScreenHandler : ScreenHandlerBase {

    [SerializeField] HandDisplayHandler handDisplay;
    [SerializeField] CardInfoPopupHandler cardInfoDisplay;
    [SerializeField] CommanderInfoPopupHandler commanderInfoDisplay;

    [SerializeField] UnityEngine.UI.GridLayoutGroup commanderSpecialUnitsScrollerContent;
    [SerializeField] UnityEngine.UI.GridLayoutGroup cardScrollerContent;
    [SerializeField] CardHandler UnitCardPrefab;
    [SerializeField] GameObject selectedStateUI;
    [SerializeField] CardHandler selectedUnitDisplay;

    [SerializeField] UnityEngine.UI.Text currentSelectedDeckTF;
    [SerializeField] UnityEngine.UI.Text cardCountTF;

    [SerializeField] SelectCommanderPopupHandler selectCommanderPopup;
    [SerializeField] HandSelectPopupHandler handSelectPopupHandler;

    /// <summary>
    /// Card picked for placement. While it is non-null, the next hand-slot click replaces that slot
    /// instead of opening the info popup. CloseCardSelectUI clears it.
    /// </summary>
    unitData selectedCard = null;

    /// <summary>
    /// Localisation keys for the sort button label, indexed by the sortType value, so their order
    /// must match the enum order.
    /// </summary>
    string[] sortLocalisations = new string[]{"global_arena", "level", "energy"};

    enum sortType
    {
      arena,
      level,
      energy,
      /// <summary>
      /// MAX is the wrap-around sentinel for OnSortButtonPress rather than a sort mode, and it has
      /// no entry in sortLocalisations.
      /// </summary>
      MAX
    }

    sortType currentSortType = sortType.arena;



    [SerializeField] UnityEngine.UI.Text sortButtonTF;


    public override void Initialise()
    {
        // Full build: unlike SoftInitialise, this destroys and recreates every card view in the
        // scroller.
        base.Initialise();
        updateHandDisplay(GlobalAppData.instance.activeDeckIndex);
        PopulateCardScroller();
    }

    public void SoftInitialise()
    {
      updateHandDisplay(GlobalAppData.instance.activeDeckIndex);
      // Keeps the existing card views and only re-initialises them with current unit data, so the
      // list order and membership stay as last built.
      UpdateCards();
    }


    /// <summary>
    /// Clamps deckNumber to a usable deck and stores any fallback through ChangeHandIndex. It then
    /// wires the hand view's click callbacks to this screen and shows the deck number one-based and
    /// two-digit, so deck 0 shows as "01".
    /// </summary>
    public void updateHandDisplay(int deckNumber)
    {

        // An index past the last deck falls back to deck 0; for example, deckNumber 5 with 3 hands
        // shows deck 0.
        if(deckNumber >= GlobalAppData.instance.playerProfile.hands.Count)
        {
            GlobalAppData.instance.ChangeHandIndex(0);
            deckNumber = 0;
        }

        // A deck without a commander resets the stored index to 0, and deck 0 is displayed
        // instead.
        if(string.IsNullOrEmpty(GlobalAppData.instance.playerProfile.hands[deckNumber].generalID))
        {
          //# problem with this deck.
          GlobalAppData.instance.ChangeHandIndex(0);
          deckNumber = 0;
        }

        HandData handData = GlobalAppData.instance.playerProfile.hands[deckNumber];
        handDisplay.Initialise(handData, OnCommanderSelect, OnHeroUnitClick, OnCardSelect, OnHandClick);

        currentSelectedDeckTF.text = (deckNumber + 1).ToString("00");
    }

    public void OpenSelectHandPopup()
    {
      handSelectPopupHandler.Initialise();
    }

    public void ShowSpecificDeck(int deckNumber)
    {
        updateHandDisplay(deckNumber);
    }

    /// <summary>
    /// Re-initialises each scroller child that has a CardHandler with a non-empty unit ID and skips
    /// every other child. The dictionary indexer throws if a view's ID is missing from
    /// unitsDictionary.
    /// </summary>
    private void UpdateCards()
    {
      Dictionary<string, unitData> unitsDictionary = GlobalAppData.instance.unitsDictionary;

      for(int i = 0; i < cardScrollerContent.transform.childCount; i++)
      {
        Transform child = cardScrollerContent.gameObject.transform.GetChild(i);
        CardHandler instance = child.gameObject.GetComponent<CardHandler>();
        if(instance != null && !string.IsNullOrEmpty(instance.unitID))
        {
          unitData unitData = unitsDictionary[instance.unitID];
          instance.Initialise(unitData, OnCardSelect, false);
        }
      }
    }

    private void PopulateCardScroller()
    {
        // Clears the previous card views before rebuilding, removing children from the last index
        // down.
        int childCount = cardScrollerContent.transform.childCount;
        if (childCount > 0)
        {
            for (int i = childCount - 1; i >= 0; i--)
            {
                GameObject obj = cardScrollerContent.transform.GetChild(i).gameObject;
                Destroy(obj);
            }
        }

        // collection holds owned cards and locked holds everything listed after them, because
        // owned views are parented first.
        List<unitData> collection = new List<unitData>();
        List<unitData> locked = new List<unitData>();

        int totalCards = 0;


        List<unitData> allActiveUnits = GlobalAppData.instance.units;

        // Calculate card count.
        foreach (unitData data in allActiveUnits)
        {
            // Cards in the active deck always count toward the total, even inactive or zero-cost
            // ones, and this loop does not list them.
            if (GlobalAppData.instance.playerProfile.hands[GlobalAppData.instance.activeDeckIndex].unitIDs.Contains(data.uniqueID))
            {
                totalCards++;
                continue;
            }
            // Zero-cost or inactive units outside the deck are neither counted nor listed here.
            if (data.cost == 0 || !data.bActive)
                continue;

            totalCards++;

            // Specials are counted here but listed only by the next loop.
            if(data.cardType == "Special")
              continue;

            if (GlobalAppData.instance.playerProfile.cardCollection.ContainsKey(data.uniqueID))
            {
                collection.Add(data);
            }
            else
            {
                locked.Add(data);
            }
        }

        foreach (unitData data in allActiveUnits)
        {
            if (data.bActive)
            {
                // Each active special other than the one set on the hand at
                // playerProfile.currentHand is listed as locked.
                if (data.cardType == "Special" && GlobalAppData.instance.playerProfile.hands[GlobalAppData.instance.playerProfile.currentHand].specialUnitID != data.uniqueID)
                {
                    locked.Add(data);
                }
            }
        }



        //count text
        if(cardCountTF != null)
        {
            // The label shows the collection size minus 2 against totalCards; for example, 12
            // collection entries and 40 counted cards give "10 / 40".
            int ownedCardCount = GlobalAppData.instance.playerProfile.cardCollection.Count - 2;
            cardCountTF.text = ownedCardCount.ToString()+" / "+totalCards.ToString();
        }

        switch(currentSortType)
        {
          case sortType.arena:
            // The arena sort is ascending, while the energy and level sorts below are descending.
            collection.Sort((unitData u1, unitData u2) => u1.arena.CompareTo(u2.arena));
            locked.Sort((unitData u1, unitData u2) => u1.arena.CompareTo(u2.arena));
            break;
          case sortType.energy:
            collection = collection.OrderByDescending(u => u.cost).ToList();
            locked = locked.OrderByDescending(u => u.cost).ToList();
            break;

          case sortType.level:
            Dictionary<string, CardCollectionInfo> cards = GlobalAppData.instance.playerProfile.cardCollection;
                // The level lookup always finds an entry, because collection holds only IDs found
                // in cardCollection. Locked cards are ordered by arena instead.
                collection = collection.OrderByDescending(u => (cards[u.uniqueID].level)).ToList();
                locked.Sort((unitData u1, unitData u2) => u1.arena.CompareTo(u2.arena));
            break;
        }

        //check unreleased cards
        foreach (unitData data in allActiveUnits)
        {
            // Coming-soon cards are appended after sorting, so they always come last, in unit-list
            // order.
            if (data.bActive == false && data.bComingSoon && !GlobalAppData.instance.playerProfile.hands[GlobalAppData.instance.activeDeckIndex].unitIDs.Contains(data.uniqueID))
                locked.Add(data);
        }

        foreach (unitData data in collection)
        {
            CardHandler instance = Instantiate(UnitCardPrefab);
            instance.Initialise(data, OnCardSelect, false);
            // SetParent with false keeps the prefab's local layout values instead of preserving
            // its world position.
            instance.gameObject.transform.SetParent(cardScrollerContent.gameObject.transform, false);
        }

        foreach (unitData data in locked)
        {
            CardHandler instance = Instantiate(UnitCardPrefab);
            instance.Initialise(data, OnCardSelect, false);
            instance.gameObject.transform.SetParent(cardScrollerContent.gameObject.transform, false);
        }

        collection = null;
        locked = null;
    }


    /// <summary>
    /// The info popup offers its select action for every card except the deck's special unit.
    /// Confirming calls MarkCardAsSelected with the unit ID.
    /// </summary>
    private void OnCardSelect(unitData unit, int index)
    {
        HandData handData = GlobalAppData.instance.playerProfile.hands[GlobalAppData.instance.activeDeckIndex];
        string specialUnitId = handData.specialUnitID;

        cardInfoDisplay.Initialise(unit, MarkCardAsSelected, unit.uniqueID != specialUnitId);
    }

    /// <summary>
    /// Same popup as for ordinary cards, but confirming swaps the deck's special unit and redraws
    /// the hand.
    /// </summary>
    private void OnSpecialUnitSelect(unitData unit, int index)
    {
        cardInfoDisplay.Initialise(unit, ChangeSpecialUnit, true);
    }

    private void ChangeSpecialUnit(string id)
    {
        GlobalAppData.instance.ChangeSelectedSpecialUnit(id);
        updateHandDisplay(GlobalAppData.instance.activeDeckIndex);
    }


    /// <summary>
    /// Enters placement mode: it hides the scroller and shows the chosen card until OnHandClick
    /// receives a slot.
    /// </summary>
    private void MarkCardAsSelected(string unitID)
    {
        unitData selectedUnitData = GlobalAppData.instance.unitsDictionary[unitID];

        if (selectedUnitData != selectedCard)
        {
            selectedCard = selectedUnitData;
        }

        selectedStateUI.SetActive(true);

        selectedUnitDisplay.Initialise(selectedUnitData, false);

        cardScrollerContent.gameObject.SetActive(false);
    }

    /// <summary>
    /// With no card selected, a click on a filled slot opens a read-only info popup. With a card
    /// selected, the slot is overwritten and saved, and the screen returns to browsing.
    /// </summary>
    void OnHandClick(unitData unitData, int index)
    {
        string hcid = string.Empty;

        int hcCount = GlobalAppData.instance.playerProfile.hands[GlobalAppData.instance.activeDeckIndex].unitIDs.Count;
        
        // An index past the end leaves hcid empty; if nothing is selected, the click then does
        // nothing.
        if (index < hcCount)
        {
            hcid = GlobalAppData.instance.playerProfile.hands[GlobalAppData.instance.activeDeckIndex].unitIDs[index];
        }
        
        // Pads the active deck with empty IDs up to eight entries so that a slot index up to 7 can
        // be written below; for example, a 6-card deck gains two empty slots.
        while(hcCount < 8)
        {
            GlobalAppData.instance.playerProfile.hands[GlobalAppData.instance.activeDeckIndex].unitIDs.Add(string.Empty);
            hcCount = GlobalAppData.instance.playerProfile.hands[GlobalAppData.instance.activeDeckIndex].unitIDs.Count;
        }

        if (selectedCard == null)
        {
            if (string.IsNullOrEmpty(hcid))
                return;
            unitData selectedUnitData = GlobalAppData.instance.unitsDictionary[hcid];
            cardInfoDisplay.Initialise(selectedUnitData, null, false);
            return;
        }

        
        // Placing the card already in that slot skips the write and the save but still leaves
        // placement mode.
        if (hcid != selectedCard.uniqueID)
        {
            HandData handData = GlobalAppData.instance.playerProfile.hands[GlobalAppData.instance.activeDeckIndex];
            handData.unitIDs[index] = selectedCard.uniqueID;
            updateHandDisplay(GlobalAppData.instance.activeDeckIndex);
            GlobalAppData.instance.SavePlayerHand();
        }

        CloseCardSelectUI();
        // Rebuilt so that the count label and the listing reflect the edited deck.
        PopulateCardScroller();
    }

    public void CloseCardSelectUI()
    {
        selectedCard = null;
        selectedStateUI.SetActive(false);
        cardScrollerContent.gameObject.SetActive(true);
    }

    void OnHeroUnitClick(unitData unit, int index)
    {
        cardInfoDisplay.Initialise(unit, null, false);
    }

    void OnCommanderSelect(string id)
    {
        commanderInfoDisplay.gameObject.SetActive(true);
        // Shows the active deck's commander whatever id is passed in. The popup's action opens the
        // commander picker.
        commanderInfoDisplay.Initialise(GlobalAppData.instance.commanderDataDictionary[GlobalAppData.instance.playerProfile.hands[GlobalAppData.instance.activeDeckIndex].generalID], OpenCommanderSelectPopup);
    }

    void OpenCommanderSelectPopup(string id)
    {
        selectCommanderPopup.gameObject.SetActive(true);
        selectCommanderPopup.Initialise(CloseCommanderSelectPopup, false);
    }

    void CloseCommanderSelectPopup()
    {
        // Redraws the hand after the picker closes so that a newly chosen commander appears.
        selectCommanderPopup.gameObject.SetActive(false);
        updateHandDisplay(GlobalAppData.instance.activeDeckIndex);
    }

    public void OnSortButtonPress()
    {
        // Advances arena, then level, then energy, and wraps at MAX back to arena. It then
        // relabels the button and rebuilds the scroller.
        currentSortType += 1;
        if(currentSortType == sortType.MAX) currentSortType = sortType.arena;

        sortButtonTF.text = StringUtility.GetLocalizedString(sortLocalisations[(int)currentSortType]);

        PopulateCardScroller();
    }
}
