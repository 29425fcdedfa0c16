/*
 * News entry for a clan member's card request that other members can donate to. Initialise draws
 * the card icon, progress bar and counts, and hides the gift controls on the requester's own
 * entry. For other players it shows gift and gift-all buttons only while the request is unfilled,
 * the player owns the card and the item is giftable. Two local counters, LocalMaxGifts and
 * LocallyGiftedCards, limit donations. The button handlers check them, update them together with
 * the shared data's currentAmount, and then run Initialise again. Backend replies arrive in
 * GiftCallback, which shows reward animations or an error popup.
 */
using GameSparks.Core;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GiftItemNewsEntry : NewsEntryHandler
{
  private ClanNewsGiftItem _dataInternal;
  [SerializeField]
  private Image fillbar;
  [SerializeField]
  private Text giftProgressTF;
  [SerializeField]
  private GameObject giftButtonsField;
  [SerializeField]
  private Button giftButton;
  [SerializeField]
  private Button giftAllButton;
  [SerializeField]
  private GameObject allDonatedObj;
  [SerializeField]
  private Text giftAllAmountTF;
  [SerializeField]
  private Image unitIcon;
  [SerializeField]
  private Text amountTF;
  /// <summary>
  /// Holds the highest currentAmount seen by this entry; it never goes down.
  /// </summary>
  private int amountMax;
  public string requestID;
  /// <summary>
  /// Stays null until Initialise first computes it, then keeps the per-entry donation limit that
  /// remains.
  /// </summary>
  private int? LocalMaxGifts;
  /// <summary>
  /// Count of owned cards shown while counting up; zero means not yet seeded.
  /// </summary>
  private int reallyOwnedAmount;
  private int? LocallyGiftedCards = new int?(0);

  public override bool Initialise(ITitledMessage item)
  {
    this._dataInternal = (ClanNewsGiftItem) null;
    base.Initialise(item);
    this.unitIcon.sprite = GlobalAppData.instance.GetUnitIcon(this.GiftItemData.itemID, false);
    // The progress label keeps the highest value seen. If currentAmount drops from 5 to 3 with a
    // maximum of 10, the label still reads "5 / 10". If amountMax exceeds maxAmount, the current
    // amount is shown instead.
    this.amountMax = Mathf.Max(this.GiftItemData.currentAmount, this.amountMax);
    int num = this.amountMax <= this.GiftItemData.maxAmount ? this.amountMax : this.GiftItemData.currentAmount;
    this.giftProgressTF.text = num.ToString() + " / " + this.GiftItemData.maxAmount.ToString();
    this.giftAllAmountTF.text = "x0";
    if (this.GiftItemData.currentAmount == this.GiftItemData.maxAmount)
      this.Invoke("DeleteThisEntry", 1.5f);
    this.fillbar.fillAmount = (float) this.GiftItemData.currentAmount / (float) this.GiftItemData.maxAmount;
    // The requester never sees gift controls on their own request.
    if (this.GiftItemData.ownerID == GlobalAppData.instance.playerProfile.userID)
    {
      this.giftButtonsField.gameObject.SetActive(false);
    }
    else
    {
      // By default the buttons are hidden and the all-donated marker is shown. The checks below
      // switch them back only when gifting is possible.
      this.giftButtonsField.gameObject.SetActive(true);
      this.giftButton.gameObject.SetActive(false);
      this.giftAllButton.gameObject.SetActive(false);
      this.allDonatedObj.SetActive(true);
      if (this.GiftItemData.maxAmount > this.GiftItemData.currentAmount)
      {
        Dictionary<string, CardCollectionInfo> cardCollection = GlobalAppData.instance.playerProfile.cardCollection;
        if (cardCollection.ContainsKey(this.GiftItemData.itemID) && cardCollection[this.GiftItemData.itemID].owned > 0 && this.GiftItemData.IsGiftable())
        {
          this.giftButton.gameObject.SetActive(true);
          this.giftAllButton.gameObject.SetActive(true);
          this.allDonatedObj.SetActive(false);
          int? nullable1 = this.LocallyGiftedCards;
          if (!nullable1.HasValue)
            this.LocallyGiftedCards = new int?(0);
          int? nullable2 = this.LocalMaxGifts;
          if (!nullable2.HasValue)
          {
            bool flag = false;
            unitData valueOrNull = GlobalAppData.instance.unitsDictionary.GetValueOrNull<string, unitData>(this.GiftItemData.itemID);
            if (valueOrNull != null)
              flag = valueOrNull.rarity == 1;
            // The donation limit comes from the player's arena level. Rarity 1 uses
            // donateAmountRare; any other rarity, or a unit missing from the dictionary, uses
            // donateAmountCommon.
            arenaData arenaData = GlobalAppData.instance.arenaDataDictionary[GlobalAppData.instance.playerProfile.arenaLevel];
            this.LocalMaxGifts = new int?(!flag ? arenaData.donateAmountCommon : arenaData.donateAmountRare);
            GiftItemNewsEntry itemNewsEntry = this;
            nullable2 = itemNewsEntry.LocalMaxGifts;
            int? nullable3;
            if (!nullable2.HasValue)
            {
              nullable1 = new int?();
              nullable3 = nullable1;
            }
            else
              nullable3 = new int?(nullable2.GetValueOrDefault() - this.GiftItemData.TimesIAlreadyGifted);
            itemNewsEntry.LocalMaxGifts = nullable3;
          }
          nullable1 = this.LocallyGiftedCards;
          int valueOrDefault1 = nullable1.GetValueOrDefault();
          nullable2 = this.LocalMaxGifts;
          int valueOrDefault2 = nullable2.GetValueOrDefault();
          // Once local gifts reach the local limit, the buttons are hidden again and the marker is
          // shown.
          if (nullable1.HasValue & nullable2.HasValue && valueOrDefault1 >= valueOrDefault2)
          {
            this.giftButton.gameObject.SetActive(false);
            this.giftAllButton.gameObject.SetActive(false);
            this.allDonatedObj.SetActive(true);
          }
          this.giftAllAmountTF.text = "x" + this.getRemainingDonateableCardsAmount().ToString();
        }
      }
    }
    // Shows the owned count from the profile rather than the counted-up value.
    this.RefreshAmount(false);
    return true;
  }

  /// <summary>
  /// Runs a full Initialise, which already refreshes without count-up, then refreshes again with
  /// the given flag.
  /// </summary>
  public void Initialise(ITitledMessage item, bool silentCountUp)
  {
    this.Initialise(item);
    this.RefreshAmount(silentCountUp);
  }

  private void DeleteThisEntry()
  {
    UnityEngine.Object.Destroy((UnityEngine.Object) this.gameObject);
  }

  public void RefreshAmount(bool countUp)
  {
    if (GlobalAppData.instance.playerProfile.cardCollection.ContainsKey(this.GiftItemData.itemID))
    {
      UpgradeInformation upgradeInfo = GlobalAppData.instance.GetUpgradeInfo(this.GiftItemData.itemID, -1, (ProfileData) null);
      Debug.Log((object) ("Refresh: " + countUp.ToString()));
      if (countUp)
      {
        // The first count-up seeds the value from the profile plus one; later ones add one without
        // reading the profile. With 4 owned, the display shows 5 and then 6.
        if (this.reallyOwnedAmount == 0)
          this.reallyOwnedAmount = upgradeInfo.cardInfo.owned + 1;
        else
          ++this.reallyOwnedAmount;
      }
      int num = countUp ? this.reallyOwnedAmount : upgradeInfo.cardInfo.owned;
      // Without upgrade info only the count is shown. Otherwise the card cost is appended, as in
      // "5/20".
      if (upgradeInfo.upgInfo == null)
        this.amountTF.text = num.ToString();
      else
        this.amountTF.text = num.ToString() + "/" + (object) upgradeInfo.upgInfo.cardCost;
    }
    else
      this.amountTF.text = "0/0";
  }

  public void OnGiftButtonPress()
  {
    int? nullable1 = this.LocallyGiftedCards;
    int valueOrDefault1 = nullable1.GetValueOrDefault();
    int? nullable2 = this.LocalMaxGifts;
    int valueOrDefault2 = nullable2.GetValueOrDefault();
    // Does nothing unless both counters are set and the local gifts are below the local limit.
    if (!(nullable1.HasValue & nullable2.HasValue && valueOrDefault1 < valueOrDefault2))
      return;
    GlobalAppData.instance.SendCardToClanMember(this.GiftItemData.ownerID, this.GiftItemData.itemID, 1, new Action<bool, string, int>(this.GiftCallback));
    // The local counts are raised right away, before the backend callback arrives.
    this.IncrementAmount();
  }

  public void OnGiftAllButtonPress()
  {
    int? nullable1 = this.LocallyGiftedCards;
    int valueOrDefault1 = nullable1.GetValueOrDefault();
    int? nullable2 = this.LocalMaxGifts;
    int valueOrDefault2 = nullable2.GetValueOrDefault();
    if (!(nullable1.HasValue & nullable2.HasValue && valueOrDefault1 < valueOrDefault2))
      return;
    // Sends everything still allowed in one request.
    GlobalAppData.instance.SendCardToClanMember(this.GiftItemData.ownerID, this.GiftItemData.itemID, this.getRemainingDonateableCardsAmount(), new Action<bool, string, int>(this.GiftCallback));
    this.DonatedAll();
  }

  private int getRemainingDonateableCardsAmount()
  {
    int? localMaxGifts = this.LocalMaxGifts;
    if (localMaxGifts.HasValue)
    {
      int? locallyGiftedCards = this.LocallyGiftedCards;
      if (locallyGiftedCards.HasValue)
      {
        // This gives the smallest of what the request still needs, the local allowance and the
        // owned count. For example, maxAmount 10 and currentAmount 6 leave 4 needed. LocalMaxGifts
        // 3 minus 1 local gift leaves 2, and owning 5 still gives 2, so the result is 2. It gives
        // 0 while either counter is null.
        int val1 = this.GiftItemData.maxAmount - this.GiftItemData.currentAmount;
        int num;
        int? nullable = this.LocalMaxGifts;
        int valueOrDefault1 = nullable.GetValueOrDefault();
        nullable = this.LocallyGiftedCards;
        int valueOrDefault2 = nullable.GetValueOrDefault();
        num = valueOrDefault1 - valueOrDefault2;
        int val2 = Mathf.Min(num, GlobalAppData.instance.playerProfile.cardCollection[this.GiftItemData.itemID].owned);
        return Mathf.Min(Mathf.Min(val2, val1), val1);
      }
    }
    return 0;
  }

  public void IncrementAmount()
  {
    // This changes the shared data object. Initialise then redraws from it and may schedule
    // deletion once the request is full.
    ++this.GiftItemData.currentAmount;
    GiftItemNewsEntry itemNewsEntry = this;
    int? locallyGiftedCards = itemNewsEntry.LocallyGiftedCards;
    int? nullable;
    if (!locallyGiftedCards.HasValue)
    {
      nullable = new int?();
    }
    else
    {
      int valueOrDefault = locallyGiftedCards.GetValueOrDefault();
      nullable = new int?(valueOrDefault + 1);
    }
    itemNewsEntry.LocallyGiftedCards = nullable;
    this.Initialise((ITitledMessage) this.GiftItemData);
  }

  private void DonatedAll()
  {
    // The amount is taken before currentAmount changes, because the calculation depends on
    // currentAmount.
    int remainingDonateableCardsAmount = this.getRemainingDonateableCardsAmount();
    ClanNewsGiftItem giftItemData = this.GiftItemData;
    giftItemData.currentAmount = giftItemData.currentAmount + remainingDonateableCardsAmount;
    // The amount just donated is added to the earlier local donations, so the remaining amount
    // reads zero afterwards.
    this.LocallyGiftedCards = new int?(this.LocallyGiftedCards.GetValueOrDefault() + remainingDonateableCardsAmount);
    this.Initialise((ITitledMessage) this.GiftItemData);
  }

  private void GiftCallback(bool bSuccess, string rewardString, int amount)
  {
    if (bSuccess)
    {
      // The achievement counter is raised only if its handler exists.
      if ((bool) ((UnityEngine.Object) AchievementDataCollectorHandler.Instance))
        AchievementDataCollectorHandler.Instance.IncrementValueOfEntry("CardsDonated");
      if (!string.IsNullOrEmpty(rewardString))
      {
        // The profile is reloaded before rewards are shown and the owned count is refreshed. A
        // success with an empty rewardString does nothing further.
        AlmeliaUtility.ReloadProfile((Action) (() =>
        {
          string str1 = rewardString;
          char[] chArray = new char[1] { ':' };
          // The reward string is split on ':' into reward keys. Each known key's amount is
          // multiplied by the cards sent: reward amount 5 with 3 cards gives 15. Types other than
          // sc, hc and xp are skipped. The UI manager and this entry's icon must still exist,
          // because the entry may have been destroyed.
          foreach (string key in str1.Split(chArray))
          {
            Dictionary<string, rewardData> rewardDictionary = GlobalAppData.instance.rewardDictionary;
            if (rewardDictionary.ContainsKey(key) && (bool) ((UnityEngine.Object) UIManager.instance) && (bool) ((UnityEngine.Object) this.unitIcon))
            {
              rewardData rewardData = rewardDictionary[key];
              int num = rewardData.amount * amount;
              switch (rewardData.type)
              {
                case "sc":
                  UIManager.instance.GiveHeaderSC(num, (Vector2) this.unitIcon.transform.position);
                  break;
                case "hc":
                  UIManager.instance.GiveHeaderHC(num, (Vector2) this.unitIcon.transform.position);
                  break;
                case "xp":
                  UIManager.instance.GiveHeaderXP(num, (Vector2) this.unitIcon.transform.position);
                  break;
              }
            }
          }
          this.RefreshAmount(false);
        }));
      }
    }
    else
    {
      PopupData popupData = new PopupData()
      {
        bCancel = false,
        headerText = StringUtility.GetLocalizedString("Err_header"),
        bodyText = StringUtility.GetLocalizedString("Err_unableToGiftCard"),
        callback = (Action<bool>) null
      };
      // The error popup is shown only when the global app data instance exists.
      if (!((UnityEngine.Object) GlobalAppData.instance != (UnityEngine.Object) null))
        return;
      GlobalAppData.instance.ShowPopup(popupData);
    }
  }

  public string OwnerID()
  {
    if (this.GiftItemData != null)
      return this.GiftItemData.ownerID;
    // Returns null when the stored message is not a ClanNewsGiftItem.
    return (string) null;
  }

  public ClanNewsGiftItem GiftItemData
  {
    get
    {
      // The cast is cached; Initialise clears the cache so the next read casts the new message.
      if (this._dataInternal == null)
        this._dataInternal = this.TitledMessage as ClanNewsGiftItem;
      return this._dataInternal;
    }
  }
}
