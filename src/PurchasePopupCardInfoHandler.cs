/*
 * Sets up the purchase popup's buy controls after the base store card has filled in the shared
 * fields. Each Initialise overload first runs the base overload for the same data type. It then
 * decides whether the multi-card buying buttons, the single buy button or the "no more cards"
 * panel is shown, and whether the single button can be pressed. Card data can lead to any of the
 * three layouts, while crates and both bundle types always use the single button.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PurchasePopupCardInfoHandler : StoreCardHandler {

    [SerializeField] Text firstPrizeTF;
    [SerializeField] Text cardAmountTF;
    [SerializeField] Text secondPrizeTF;
    [SerializeField] GameObject cardBuyingButtons;
    [SerializeField] GameObject noMoreCardsDisplay;
    [SerializeField] Text noMoreCardsTF;
    [SerializeField] GameObject singleBuyingButton;

    public override void Initialise(StoreCardData data, Action<StoreCardData> callback) { 
        base.Initialise(data, callback);

        if (firstPrizeTF != null) firstPrizeTF.text = data.currentCost.ToString();
        if (cardBuyingButtons != null){

            // Cards still remaining in the offer switch to the multi-card buttons. With none left,
            // a positive amount falls back to the single button, and a zero amount shows the
            // maximum-bought message instead.
            if (data.remainingCards > 0){
                
                cardBuyingButtons.SetActive(true); noMoreCardsDisplay.SetActive(false); singleBuyingButton.SetActive(false);
            
            } else { 
                
                if (data.amount > 0){
                    
                    cardBuyingButtons.SetActive(false); singleBuyingButton.SetActive(true);
                    // A maxPurchaseAmount of 0 means no cap, so the button stays pressable.
                    // Otherwise it is pressable only below the cap: with a cap of 3 and 2 bought
                    // it is pressable, and with 3 bought it is not.
                    singleBuyingButton.gameObject.GetComponent<Button>().interactable = data.maxPurchaseAmount == 0 ? true : data.purchaseAmount < data.maxPurchaseAmount;
                    
                }
                else{
                    
                    cardBuyingButtons.SetActive(false); singleBuyingButton.SetActive(false);
                    singleBuyingButton.gameObject.GetComponent<Button>().interactable = data.maxPurchaseAmount == 0 ? true : data.purchaseAmount < data.maxPurchaseAmount;
                    noMoreCardsDisplay.SetActive(true); 
                    noMoreCardsTF.text = StringUtility.GetLocalizedString("maximumCardsBought");

                }
            }
        }
        // The remaining count and its total cost share this guard, so secondPrizeTF is expected to
        // be assigned whenever cardAmountTF is.
        if (cardAmountTF != null){

            cardAmountTF.text = data.remainingCards.ToString();
            secondPrizeTF.text = data.costForRemainingCards.ToString();

        }

    }

    public override void Initialise(StoreCrateData data, Action<StoreCrateData> callback) {
        base.Initialise(data, callback);

        if (cardBuyingButtons != null && singleBuyingButton != null) {
            
                cardBuyingButtons.SetActive(false);
                singleBuyingButton.SetActive(true);
                noMoreCardsDisplay.SetActive(false);
                // Uses the same cap rule as the card overload, read from the crate's own purchase
                // counters.
                singleBuyingButton.gameObject.GetComponent<Button>().interactable = data.maxPurchaseAmount == 0 ? true : data.purchaseAmount < data.maxPurchaseAmount;

        }

    }

    public override void Initialise(currencyBundleData data, Action<currencyBundleData> callback) {
        base.Initialise(data, callback);

        if (cardBuyingButtons != null && singleBuyingButton != null) {

            cardBuyingButtons.SetActive(false);
            singleBuyingButton.SetActive(true);
            noMoreCardsDisplay.SetActive(false);
        }

        // Bundles have no purchase cap here, so the single button is always pressable; this line
        // runs outside the null guard above.
        singleBuyingButton.gameObject.GetComponent<Button>().interactable = true;
    }

    public override void Initialise(softCurrencyBundleData data, Action<softCurrencyBundleData> callback) {
        base.Initialise(data, callback);

        if (cardBuyingButtons != null && singleBuyingButton != null) {

            cardBuyingButtons.SetActive(false);
            singleBuyingButton.SetActive(true);
            noMoreCardsDisplay.SetActive(false);
        }

        singleBuyingButton.gameObject.GetComponent<Button>().interactable = true;
    }
}
