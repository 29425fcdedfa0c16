/*
 * Shows a card's upgrade progress bar from the profile's collection entry and the upgrade cost
 * table. The bar is hidden for unowned cards and negative rarities. Below max level it shows owned
 * against the needed card count and switches on the ready state once enough cards are owned. At
 * max level it shows a full bar in a second colour with only the owned count.
 */
using UnityEngine;
using UnityEngine.UI;

public class CardUpgradeDisplay : MonoBehaviour
{
    [SerializeField]
    private Image upgradeIcon;
    [SerializeField]
    private GameObject upgradebarHighlight;
    [SerializeField]
    private Image fillbarGraphic;
    [SerializeField]
    private Text upgradeTF;
    [SerializeField]
	private Animator cardAnimator;

    [SerializeField]
    private LocalisationEntry levelLocalisation;

    /// <summary>
    /// With a null profile, the player's profile is used.
    /// </summary>
    public void Initialise(string id, ProfileData alternateProfile = null)
    {
        ProfileData profileToUse = alternateProfile == null ? GlobalAppData.instance.playerProfile : alternateProfile;

        if (profileToUse.cardCollection.ContainsKey(id))
        {
            var upInfo = GlobalAppData.instance.GetUpgradeInfo(id, -1, profileToUse);

            // Negative rarities have no entry in the upgrade tables, so the bar is hidden before
            // any table lookup.
            if (upInfo.unit.rarity < 0)
            {
                this.gameObject.SetActive(false);
            }
            else if (upInfo.cardInfo.level < GlobalAppData.instance.upgrades[upInfo.unit.rarity].MaxLevel)
            {
                this.gameObject.SetActive(true);
                // The cost row is indexed by the current level, i.e. the cost of the next upgrade.
                UpgradeCostData temp = GlobalAppData.instance.upgrades[upInfo.unit.rarity].upgradeCosts[upInfo.cardInfo.level];

                upgradeTF.text = upInfo.cardInfo.owned.ToString() + " / " + temp.cardCost.ToString();
                // For example, 7 owned of 10 needed shows "7 / 10" and a fill of 0.7. With 12
                // owned, the fill is clamped to 1.
                fillbarGraphic.fillAmount = Mathf.Clamp01((float)upInfo.cardInfo.owned / (float)temp.cardCost);
                fillbarGraphic.color = new Color32(73, 143, 179, 255);

                if (upInfo.cardInfo.owned >= temp.cardCost)
                {
                    upgradeIcon.gameObject.SetActive(true);
                    if (upgradebarHighlight != null) upgradebarHighlight.SetActive(true);

                    if (cardAnimator != null)
                    {
                        cardAnimator.SetBool("updateReady", true);
                    }
                }
                else
                {
                    upgradeIcon.gameObject.SetActive(false);
                    if (upgradebarHighlight != null) upgradebarHighlight.SetActive(false);

                    if (cardAnimator != null)
                    {
                        cardAnimator.SetBool("updateReady", false);
                    }
                }
            }
            else
            {
                // At max level there is nothing left to upgrade, so the icon and highlight are off
                // and the bar is full.
                this.gameObject.SetActive(true);
                upgradeIcon.gameObject.SetActive(false);
                if (upgradebarHighlight != null) upgradebarHighlight.SetActive(false);
                fillbarGraphic.color = new Color32(253, 187, 81, 255);
                fillbarGraphic.fillAmount = 1;
                upgradeTF.text = upInfo.cardInfo.owned.ToString();
            }
        }
        else
        {
            this.gameObject.SetActive(false);
        }
    }

    public void InitialiseBlank()
    {
        this.gameObject.SetActive(false);
    }
}
