/*
 * Shows the clan's barracks deck as an editable hand plus a scrolling grid of other cards. It
 * reuses the player hand and card widgets by wrapping clan data in a one-hand ProfileData. Picking
 * a grid card through its info popup enters a selected state. Clicking a hand slot then swaps that
 * card in, tells the backend, and moves the replaced card back into the grid. The grid keeps one
 * CardHandler per unit ID, so refreshes reuse existing widgets instead of duplicating them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

public class ClanBarracksHandler : MonoBehaviour
{
  [SerializeField]
  private ScrollRect scrollingList;
  [SerializeField]
  private HandDisplayHandler handDisplay;
  [SerializeField]
  private GridLayoutGroup cardScrollerContent;
  [SerializeField]
  private CardHandler cardPrefab;
  [SerializeField]
  private GameObject selectedStateUI;
  [SerializeField]
  private CardHandler selectedUnitDisplay;
  [SerializeField]
  private CardInfoPopupHandler cardInfoDisplay;
  [SerializeField]
  private CommanderInfoPopupHandler commanderInfoDisplay;
  private ClanData currentClan;
  private ProfileData clanprofile;
  /// <summary>
  /// Keyed by unit uniqueID and holds the cards currently in the grid; hand swaps remove and add
  /// entries to keep it in step.
  /// </summary>
  private Dictionary<string, CardHandler> cardsInScroller = new Dictionary<string, CardHandler>();
  private unitData selectedCard;

  /// <summary>
  /// Nothing is shown when there is no current clan or it has no barracks. The profile's only hand
  /// is the barracks' own HandData object, so slot edits in OnHandCardClick change it directly.
  /// </summary>
  public void Initialise()
  {
    this.currentClan = ClanData.Current;
    if (this.currentClan == null)
    {
      Debug.LogWarning((object) "Clan barracks popup has been opened but there is no current clan");
    }
    else
    {
      if (this.currentClan.Barracks != null)
      {
        this.clanprofile = new ProfileData();
        this.clanprofile.currentHand = 0;
        this.clanprofile.hands = new List<HandData>();
        this.clanprofile.hands.Add(this.currentClan.Barracks.hand);
        this.clanprofile.softCurrency = (SecuredInt) this.currentClan.clanCurrency;
        this.clanprofile.cardCollection = this.currentClan.Barracks.cardCollection;
      }
      else
      {
        Debug.LogWarning((object) "CLAN HAS NO BARRACKS DATA");
        return;
      }
      this.UpdateHandDisplay();
      if (this.clanprofile.hands[this.clanprofile.currentHand] != null)
        this.PopulateScroller();
      this.gameObject.SetActive(true);
    }
  }

  private void UpdateHandDisplay()
  {
    if (this.clanprofile.hands[this.clanprofile.currentHand] == null || string.IsNullOrEmpty(this.clanprofile.hands[this.clanprofile.currentHand].generalID))
      Debug.LogWarning((object) "CLAN HAS NO ASSIGNED HAND");
    else
      this.handDisplay.InitialiseForClan(this.clanprofile, new Action<unitData, int>(this.OnSpecialUnitClick), new Action<unitData, int>(this.OnHandCardClick));
  }

  /// <summary>
  /// Grid candidates are active, non-Special units with non-zero cost that are not already in the
  /// hand. Owned cards come first, then unowned, each group sorted by arena. List.Sort is not
  /// stable, so cards with equal arena may appear in any order.
  /// </summary>
  private void PopulateScroller()
  {
    List<unitData> unitDataList1 = new List<unitData>();
    List<unitData> unitDataList2 = new List<unitData>();
    List<unitData> units = GlobalAppData.instance.units;
    int index = 0;
    for (int count = units.Count; index < count; ++index)
    {
      unitData unitData = units[index];
      if (unitData.cost != 0 && unitData.bActive && !(unitData.cardType == "Special") && !this.clanprofile.hands[this.clanprofile.currentHand].unitIDs.Contains(unitData.uniqueID))
      {
        if (this.clanprofile.cardCollection.ContainsKey(unitData.uniqueID))
          unitDataList1.Add(unitData);
        else
          unitDataList2.Add(unitData);
      }
    }
    unitDataList1.Sort((Comparison<unitData>) ((u1, u2) => u1.arena.CompareTo(u2.arena)));
    unitDataList2.Sort((Comparison<unitData>) ((u1, u2) => u1.arena.CompareTo(u2.arena)));
    for (index = 0; index < unitDataList1.Count; ++index)
      this.InstantiateCard(unitDataList1[index]);
    for (index = 0; index < unitDataList2.Count; ++index)
      this.InstantiateCard(unitDataList2[index]);
    unitDataList1.Clear();
    unitDataList2.Clear();
  }

  private void InstantiateCard(unitData unit)
  {
    // A widget is created only for a new unit ID; an existing one is just re-initialised with the
    // same unit.
    if (!this.cardsInScroller.ContainsKey(unit.uniqueID))
    {
      CardHandler instance = UnityEngine.Object.Instantiate<CardHandler>(this.cardPrefab);
      instance.gameObject.transform.SetParent(this.cardScrollerContent.transform, false);
      this.cardsInScroller.Add(unit.uniqueID, instance);
    }
    this.cardsInScroller[unit.uniqueID].InitialiseForClan(unit, new Action<unitData, int>(this.OnCardSelect), this.clanprofile);
  }

  private void OnCardSelect(unitData unit, int index)
  {
    // Only grid cards open the popup with MarkCardAsSelected as its callback, which is how the
    // selected state is entered.
    this.cardInfoDisplay.Initialise(unit, new Action<string>(this.MarkCardAsSelected), true, 0, this.clanprofile);
  }

  /// <summary>
  /// newCard has just entered the hand, so its grid widget is destroyed. oldCard has left the hand
  /// and gets a widget again, added after the existing cards rather than in arena order.
  /// </summary>
  private void OnHandUpdated(string oldCard, string newCard)
  {
    this.UpdateHandDisplay();
    UnityEngine.Object.DestroyImmediate((UnityEngine.Object) this.cardsInScroller[newCard].gameObject);
    this.cardsInScroller.Remove(newCard);
    this.InstantiateCard(GlobalAppData.instance.unitsDictionary[oldCard]);
  }

  /// <summary>
  /// Only IDs without a widget get one; cards already in the grid are not re-initialised.
  /// </summary>
  private void UpdateCards(string[] cardsToUpdate)
  {
    string[] strArray = cardsToUpdate;
    int index = 0;
    for (int length = strArray.Length; index < length; ++index)
    {
      string unitId = strArray[index];
      if (!this.cardsInScroller.ContainsKey(unitId))
        this.InstantiateCard(GlobalAppData.instance.unitsDictionary[unitId]);
    }
  }

  private void OnCommanderClick(string id)
  {
  }

  private void OnHeroUnitClick(unitData unit, int index)
  {
    this.cardInfoDisplay.Initialise(unit, (Action<string>) null, false, 0, (ProfileData) null);
  }

  private void OnSpecialUnitClick(unitData unit, int index)
  {
    this.cardInfoDisplay.Initialise(unit, (Action<string>) null, false, 0, (ProfileData) null);
  }

  private void OnHandCardClick(unitData unit, int index)
  {
    // With no card selected, a hand click just shows that card's info. With one selected, the
    // click replaces the clicked slot.
    if (this.selectedCard == null)
    {
      this.cardInfoDisplay.Initialise(unit, (Action<string>) null, false, 0, this.clanprofile);
    }
    else
    {
      // The backend call is not awaited: the local hand changes at once, and a failure is only
      // logged.
      BackendManager.Instance.UpdateClanDeck(ClanData.Current.clanID, this.selectedCard.uniqueID, index, (Action<bool>) (success =>
      {
        if (!success)
          Debug.LogError((object) "UpdateClanDeck failed.");
      }));
      // The replaced ID is read before the slot is overwritten, because OnHandUpdated needs it to
      // return that card to the grid.
      string unitId = this.clanprofile.hands[this.clanprofile.currentHand].unitIDs[index];
      this.clanprofile.hands[this.clanprofile.currentHand].unitIDs[index] = this.selectedCard.uniqueID;
      this.OnHandUpdated(unitId, this.selectedCard.uniqueID);
      this.CloseSelectCard();
    }
  }

  private void MarkCardAsSelected(string unitID)
  {
    unitData unitData = GlobalAppData.instance.unitsDictionary[unitID];
    if (unitData != this.selectedCard)
      this.selectedCard = unitData;
    // Selection pins the grid at its top and locks scrolling until CloseSelectCard re-enables it.
    this.scrollingList.verticalNormalizedPosition = 1f;
    this.scrollingList.enabled = false;
    this.selectedStateUI.SetActive(true);
    this.selectedUnitDisplay.Initialise(unitData, false);
  }

  /// <summary>
  /// Leaves selection mode; also runs right after a hand swap.
  /// </summary>
  public void CloseSelectCard()
  {
    this.scrollingList.enabled = true;
    this.selectedCard = (unitData) null;
    this.selectedStateUI.SetActive(false);
  }

  public void CloseBarracks()
  {
    this.gameObject.SetActive(false);
  }
}
