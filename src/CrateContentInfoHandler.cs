/*
 * Fills a crate's store info panel from its data: a coin range, a card count, a minimum-count row
 * for each rarity, a guaranteed-rarity badge and an optional coin bonus. Each optional element is
 * checked for null before use, so one prefab can leave out the rarity rows, the badge or the bonus
 * group. The coin range and card count texts are written without a check and must be assigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class CrateContentInfoHandler : MonoBehaviour
{
    [SerializeField]
    GameObject guaranteedRarityDisplay;

    [SerializeField]
    Text softCurrencyAmountTF;

    [SerializeField]
    Text cardAmountTF;

    [SerializeField]
    Text rareCardsAmountTF;

    [SerializeField]
    Text epicCardsAmountTF;

    [SerializeField]
    Text legendaryCardsAmountTF;

    [SerializeField]
    GameObject SCBonusGroup;

    [SerializeField]
    Text TxtSCBonusAmount;

    public void Initialise(StoreCrateData data)
    {
        softCurrencyAmountTF.text = data.scMin.ToString() + " - " + data.scMax.ToString();
        cardAmountTF.text = "x" + data.cardCount.ToString();

        if (guaranteedRarityDisplay != null)
        {
            // The badge shows when at least one of the three rarity minimums is nonzero; e.g.
            // minRare 0, minEpic 1 and minLegendary 0 shows it.
            if (data.minRareCount == 0 && data.minEpicCount == 0 && data.minLegendaryCount == 0)
            {
                guaranteedRarityDisplay.gameObject.SetActive(false);
            }
            else
            {
                guaranteedRarityDisplay.gameObject.SetActive(true);
            }
        }

        if (rareCardsAmountTF != null)
        {
            if (data.minRareCount != 0)
            {
                rareCardsAmountTF.text = "x" + data.minRareCount.ToString();
                // Shows or hides the text's parent object rather than the text, so the whole row
                // toggles with the count.
                rareCardsAmountTF.transform.parent.gameObject.SetActive(true);
            }
            else
            {
                rareCardsAmountTF.transform.parent.gameObject.SetActive(false);
            }
        }

        if (epicCardsAmountTF != null)
        {
            if (data.minEpicCount != 0)
            {
                epicCardsAmountTF.text = "x" + data.minEpicCount.ToString();
                epicCardsAmountTF.transform.parent.gameObject.SetActive(true);
            }
            else
            {
                epicCardsAmountTF.transform.parent.gameObject.SetActive(false);
            }
        }

        if (legendaryCardsAmountTF != null)
        {
            if (data.minLegendaryCount != 0)
            {
                legendaryCardsAmountTF.text = "x" + data.minLegendaryCount.ToString();
                legendaryCardsAmountTF.transform.parent.gameObject.SetActive(true);
            }
            else
            {
                legendaryCardsAmountTF.transform.parent.gameObject.SetActive(false);
            }
        }

        if (SCBonusGroup != null)
        {
            // A zero or negative bonus hides the group; e.g. scBonusAmount 25 shows "+25% BONUS".
            bool canShowBonus = data.scBonusAmount > 0;
            SCBonusGroup.SetActive(canShowBonus);

            if(canShowBonus)
            {
                TxtSCBonusAmount.text = "+" + data.scBonusAmount + "% BONUS";
            }
        }
    }
}
