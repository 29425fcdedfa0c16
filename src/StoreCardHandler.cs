/*
 * Fills a store item tile from one of four data types: unit cards, crates, currency bundles and
 * soft-currency bundles. Each Initialise overload stores its data and callback in fields of its
 * own. It then sets the icon, name, price text and colour, currency icons, secondary label and
 * bonus badge that apply to that type, and finishes with UpdateLevelDisplay. The level badge is
 * shown only for card data, since it reads the card data field. OnClick hands the stored data back
 * through every callback that has been set, so pressing the tile reaches whatever purchase flow
 * supplied the callback.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class StoreCardHandler : MonoBehaviour {

    /// <summary>
    /// A given Initialise overload fills only one of these four data fields; the others keep
    /// whatever earlier calls stored.
    /// </summary>
    protected StoreCardData data;
    protected StoreCrateData crateData;
    protected currencyBundleData bundleData;
    protected softCurrencyBundleData softCurBundleData;

    /// <summary>
    /// These are the matching callbacks for the four data fields. OnClick fires each one that is
    /// not null, so a callback left from an earlier Initialise of another type also fires.
    /// </summary>
    protected Action<StoreCardData> callback;
    protected Action<StoreCrateData> crateCallback;
    protected Action<currencyBundleData> bundleCallback;
    protected Action<softCurrencyBundleData> softCurBundleCallback;

    [SerializeField] Button button;
    [SerializeField] CardColorSetter ColorSetter;
    [SerializeField] Text itemNameTF;
    [SerializeField] GameObject costDisplay;
    [SerializeField] Text costTF;

    [SerializeField] Image iconHolder;
    [SerializeField] CardUpgradeDisplay upgradeDisplay;
    [SerializeField] Text priceTF;
    /// <summary>
    /// Indexed by item type: 0 for cards, 1 for crates and soft-currency bundles, and 2 for
    /// currency bundles. A non-empty array therefore needs three entries.
    /// </summary>
    [SerializeField] Color[] priceColors;
    /// <summary>
    /// Holds one icon per currency type, indexed by the CurrencyType value cast to int.
    /// </summary>
    [SerializeField] Image[] currencyIcons;

    [SerializeField] GameObject[] secondaryCurrencyIcons;
    [SerializeField] GameObject secondaryLabel;
    [SerializeField] Text secondaryTF;
    [SerializeField] Text secondaryWorthTF;
    [SerializeField] Color[] secondaryWorthTFColors;
    [SerializeField] GameObject bonusDisplay;
    [SerializeField] Text bonusTF;
    [SerializeField] GameObject[] bonusCurrencyIcons;
    [SerializeField] GameObject levelDisplay;
    [SerializeField] Text levelTF;
    [SerializeField] Text amountTF;
    [SerializeField] Text singleBuyButtonTF;

    public virtual void Initialise(StoreCardData data, Action<StoreCardData> callback) {

        this.data = data; this.callback = callback;

        unitData cardData = null;
        // Ids containing "clansh" are clan store entries. Their unit is the entry's playerReward,
        // found by matching uniqueID, while any other id is used directly as a unit key.
        if (data.id.Contains("clansh")) {

            ClanStore clanStore = GlobalAppData.instance.clanStoreData.FirstOrDefault(c => c.uniqueID == data.id);
            cardData = GlobalAppData.instance.unitsDictionary[clanStore.playerReward];

        }
        else cardData = GlobalAppData.instance.unitsDictionary[data.id];

        // The name key is built as the unit id plus "_name".
        if (itemNameTF != null) itemNameTF.text = StringUtility.GetLocalizedString(cardData.uniqueID + "_" + "name");
        iconHolder.gameObject.SetActive(true);
        iconHolder.sprite = GlobalAppData.instance.GetUnitIcon(cardData.uniqueID);

        if (costDisplay != null){

            costTF.text = cardData.cost.ToString();
            costDisplay.gameObject.SetActive(cardData.cost > 0);
        
        }

        // Shows only the icon whose index equals the card's currency code.
        for (int i = 0; i < currencyIcons.Length; i++) currencyIcons[i].gameObject.SetActive(i == (int)data.currencyCode);
        if (priceTF != null){

            // The price stays visible while fewer than the maximum have been bought. With
            // purchaseAmount 2 and maxPurchaseAmount 3, currentCost is shown; at 3 the price reads
            // "soldOut" and every currency icon is hidden.
            if (data.purchaseAmount < data.maxPurchaseAmount){
                
                priceTF.text = data.currentCost.ToString(); 

                if (data.amount > 0) {
                    
                    // A dedicated amount label gets "x" plus the amount. Without one, the single
                    // buy button text is composed instead and its LabelHandler is switched off.
                    if(amountTF != null) amountTF.text = "x" +data.amount.ToString();
                    else if (singleBuyButtonTF != null) {
                        
                        singleBuyButtonTF.text = StringUtility.GetLocalizedString("Buy") + " " + data.amount.ToString() + " " + StringUtility.GetLocalizedString("CardsFor");
                        singleBuyButtonTF.GetComponent<LabelHandler>().enabled = false;
                    }
                }
            }
            else {
                
                priceTF.text = StringUtility.GetLocalizedString("soldOut");
                for (int i = 0; i < currencyIcons.Length; i++) currencyIcons[i].gameObject.SetActive(false);

            }
        }

        // This runs outside the priceTF guard, so priceTF must be assigned whenever priceColors
        // has entries.
        if (priceColors.Length > 0) priceTF.color = priceColors[0];

        if (upgradeDisplay != null) upgradeDisplay.Initialise(cardData.uniqueID, null);
        if (button != null){
            
            // A card already owned stays purchasable only while it is below the max level for its
            // rarity; an unowned card is always purchasable.
            if (GlobalAppData.instance.playerProfile.cardCollection.ContainsKey(cardData.uniqueID)) {

                UpgradeInformation upgradeInfo = GlobalAppData.instance.GetUpgradeInfo(cardData.uniqueID, -1);
                
                if (upgradeInfo.cardInfo.level < GlobalAppData.instance.upgrades[upgradeInfo.unit.rarity].MaxLevel) button.interactable = true;
                else button.interactable = false;
            }
            else button.interactable = true;


            // Check if the player has enough currency to buy
            if (GlobalAppData.instance.playerProfile.softCurrency < data.cost && data.currencyCode == CurrencyType.SoftCurrency ||
                GlobalAppData.instance.playerProfile.hardCurrency < data.cost && data.currencyCode == CurrencyType.HardCurrency){
                
                // && binds tighter than ||, so the tint applies when the price is in soft currency
                // and the soft balance is below cost, or likewise for hard currency. The check
                // only runs when a button is assigned.
                priceTF.color = GlobalColors.Instance.BlockedColor;
                
            }
        }

        if (ColorSetter != null) {
            
            ColorSetter.SetColorsForRarity(cardData.rarity);
            
        }

        // Called with the default of true, so the level badge shows the owned card's level or
        // "new".
        UpdateLevelDisplay();

    }

    public virtual void Initialise(StoreCrateData data, Action<StoreCrateData> callback) {

        crateData = data; crateCallback = callback;

        iconHolder.gameObject.SetActive(true);
        // Crates reuse the unit icon lookup, keyed by the crate's iconId.
        iconHolder.sprite = GlobalAppData.instance.GetUnitIcon(data.iconId);
        if (itemNameTF != null) itemNameTF.text = StringUtility.GetLocalizedString(data.name + "_" + "name");

        for (int i = 0; i < currencyIcons.Length; i++) currencyIcons[i].gameObject.SetActive(i == (int)data.currencyCode);
        // GetCorrectPrice supplies both the price shown here and the value compared with the
        // player's balance below.
        priceTF.text = data.GetCorrectPrice().ToString();
        if (priceColors.Length > 0) priceTF.color = priceColors[1];

        // In either currency, the price is tinted when the balance is below it. Any other currency
        // code only logs an error and keeps the colour set above.
        if (data.currencyCode == CurrencyType.HardCurrency) {

            if (GlobalAppData.instance.playerProfile.hardCurrency < data.GetCorrectPrice()) priceTF.color = GlobalColors.Instance.BlockedColor;
        }

        else if (data.currencyCode == CurrencyType.SoftCurrency){

            if (GlobalAppData.instance.playerProfile.softCurrency < data.GetCorrectPrice()) priceTF.color = GlobalColors.Instance.BlockedColor;
        }

        else Debug.LogError("Unhandled Currency Type: " + data.currencyCode);
        
        // Setters mods are subhandled by the derived cards/create purchase popups
        if (costDisplay != null) costDisplay.gameObject.SetActive(false);
        if (upgradeDisplay != null) upgradeDisplay.gameObject.SetActive(false);
        if (button != null) button.interactable = true;

        // The secondary label repeats the crate's localised name.
        if (secondaryLabel != null){

            secondaryTF.text = StringUtility.GetLocalizedString(data.name + "_" + "name");
            secondaryLabel.SetActive(true);

        }

        if (singleBuyButtonTF != null){

            singleBuyButtonTF.text = StringUtility.GetLocalizedString("Buy");

        }

        // Passing false hides and clears the level badge, which applies only to cards.
        UpdateLevelDisplay(false);

    }

    public virtual void Initialise(currencyBundleData data, Action<currencyBundleData> callback) {

        this.bundleData = data; this.bundleCallback = callback;

        iconHolder.gameObject.SetActive(true);
        iconHolder.sprite = GlobalAppData.instance.GetUnitIcon(data.iconID);
        foreach (Image icon in currencyIcons) icon.gameObject.SetActive(false);

        // Bundles are priced with a preformatted localized string, so no in-game currency icon is
        // shown next to it.
        priceTF.text = data.localizedPriceString;
        if (priceColors.Length > 0) priceTF.color = priceColors[2];
        
        // Setters mods are subhandled by the derived cards/create purchase popups
        if (costDisplay != null) costDisplay.gameObject.SetActive(false);
        if (upgradeDisplay != null) upgradeDisplay.gameObject.SetActive(false);
        if (button != null) button.interactable = true;

        if (secondaryLabel != null){

            // Secondary icon index 1 is shown beside the cashBase amount; for example, a cashBase
            // of 500 reads "x500".
            for (int i = 0; i < secondaryCurrencyIcons.Length; i++){

                secondaryCurrencyIcons[i].SetActive(i == 1);
            }

            secondaryTF.gameObject.SetActive(false);
            secondaryWorthTF.text = "x" +data.cashBase.ToString();
            if (secondaryWorthTFColors.Length > 0) secondaryWorthTF.color = secondaryWorthTFColors[1];
            secondaryWorthTF.gameObject.SetActive(true);
            secondaryLabel.SetActive(true);

        }

        UpdateLevelDisplay(false);
        // The bonus is rounded to a whole number and shown with the hard currency icon; for
        // example, 12.6 becomes "+13".
        UpdateBonusDisplay(Mathf.RoundToInt(bundleData.bonus), CurrencyType.HardCurrency);

    }

    public virtual void Initialise(softCurrencyBundleData data, Action<softCurrencyBundleData> callback) {

        this.softCurBundleData = data; this.softCurBundleCallback = callback;

        iconHolder.gameObject.SetActive(true);
        iconHolder.sprite = GlobalAppData.instance.GetUnitIcon(data.uniqueID);
        foreach (Image icon in currencyIcons) icon.gameObject.SetActive(false);
        // Soft bundles are priced in priceHC, so icon index 1 is forced on after all the others
        // are hidden.
        currencyIcons[1].gameObject.SetActive(true);
        if (itemNameTF != null) itemNameTF.text = data.name;

        priceTF.text = data.priceHC.ToString();
        if (priceColors.Length > 0) priceTF.color = priceColors[1];

        // The price is tinted as unaffordable when the hard currency balance is below priceHC.
        if (GlobalAppData.instance.playerProfile.hardCurrency < data.priceHC){

            if (priceTF != null) priceTF.color = GlobalColors.Instance.BlockedColor;
        }
        
        // Setters mods are subhandled by the derived cards/create purchase popups
        if (costDisplay != null) costDisplay.gameObject.SetActive(false);
        if (upgradeDisplay != null) upgradeDisplay.gameObject.SetActive(false);
        if (button != null) button.interactable = true;

        if (secondaryLabel != null){

            // Here secondary icon index 0 is shown, and the worth reads "x" plus the bundle amount
            // in worth colour 0.
            for (int i = 0; i < secondaryCurrencyIcons.Length; i++){

                secondaryCurrencyIcons[i].SetActive(i == 0);
            }

            secondaryTF.gameObject.SetActive(false);
            secondaryWorthTF.text = "x" + data.amount.ToString();
            if (secondaryWorthTFColors.Length > 0) secondaryWorthTF.color = secondaryWorthTFColors[0];
            secondaryWorthTF.gameObject.SetActive(true);
            secondaryLabel.SetActive(true);
        }

        if (singleBuyButtonTF != null){

            singleBuyButtonTF.text = StringUtility.GetLocalizedString("Buy");

        }

        UpdateLevelDisplay(false);
        UpdateBonusDisplay(Mathf.RoundToInt(softCurBundleData.bonus), CurrencyType.SoftCurrency);

    }

    /// <summary>
    /// First hides and clears the level badge. With bShow true, it then needs card data with an id,
    /// resolves clan store ids to their reward unit as Initialise does, and shows "level N" for an
    /// owned card or "new" otherwise. A missing badge or missing card data only logs a warning and
    /// returns.
    /// </summary>
    protected void UpdateLevelDisplay(bool bShow = true) {

        if (levelDisplay == null) {
            Debug.LogWarning("Level display has not been assigned on the store card prefab");
            return;
        }

        // Default
        levelDisplay.SetActive(false);
        levelTF.text = string.Empty;

        if (bShow) {

            // Crate and bundle overloads pass false, so this check matters only when a card
            // handler calls with bShow true.
            if (data == null || string.IsNullOrEmpty(data.id)) {
                Debug.LogWarning("STORE DATA NOT ASSIGNED OR ID IS EMPTY");
                return;
            }

            levelDisplay.SetActive(true);
            string unitId = data.id;
            if (unitId.Contains("clansh")) unitId = GlobalAppData.instance.clanStoreData.FirstOrDefault(c => c.uniqueID == data.id).playerReward;
            if (GlobalAppData.instance.playerProfile.cardCollection.ContainsKey(unitId)) {

                CardCollectionInfo cardData = GlobalAppData.instance.playerProfile.cardCollection[unitId];
                levelTF.text = StringUtility.GetLocalizedString("level") + " " + (cardData.level).ToString();
            } else levelTF.text = StringUtility.GetLocalizedString("new");
        }
    }

    /// <summary>
    /// Shows the badge only for a positive bonus, with the bonus icon whose index equals the
    /// currency type cast to int. A zero or negative amount still writes the text but leaves the
    /// badge hidden.
    /// </summary>
    private void UpdateBonusDisplay(int bonusAmount, CurrencyType type) {

        if (bonusDisplay != null){
            bonusTF.text = "+" + bonusAmount.ToString();

            bonusDisplay.SetActive(bonusAmount > 0);

            for (int i = 0, n = bonusCurrencyIcons.Length; i < n; i++){

                bonusCurrencyIcons[i].SetActive(i == (int)type);
            }
        }
    }

    /// <summary>
    /// Invokes every non-null callback with its stored data; a handler that was never initialised
    /// does nothing.
    /// </summary>
    public void OnClick() {

        if (callback != null) callback(data);
        if (crateCallback != null) crateCallback(crateData);
        if (bundleCallback != null) bundleCallback(bundleData);
        if (softCurBundleCallback != null) softCurBundleCallback(softCurBundleData);
    }
}
