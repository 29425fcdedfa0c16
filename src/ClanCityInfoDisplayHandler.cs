/*
 * Fills the clan city header from the current clan with level, XP text and progress bar, currency
 * and emblem. The donation button is enabled only when the clan has the donating ability.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClanCityInfoDisplayHandler : MonoBehaviour
{
  [SerializeField]
  private Text clanLevelTF;
  [SerializeField]
  private Text clanXP;
  [SerializeField]
  private Image clanXPFillBar;
  [SerializeField]
  private Text clanCurrencyTF;
  public Image ClanLogo;
  [SerializeField]
  private Button donationButton;

  public void Initialise()
  {
    ClanData current = ClanData.Current;
    this.clanLevelTF.text = current.clanLevel.ToString();
    // At or above the global XP maximum, the text shows the localized "maximum" instead of a
    // current/next-level pair.
    if (current.clanXP < GlobalAppData.instance.globalVariableDictionary.getClanXPMaximum())
      this.clanXP.text = current.clanXP.ToString() + " / " + current.GetMaxXP().ToString();
    else
      this.clanXP.text = StringUtility.GetLocalizedString("maximum");
    this.clanXPFillBar.fillAmount = current.GetLevelProgress();
    this.clanCurrencyTF.text = ((int) current.clanCurrency).ToString();
    this.ClanLogo.sprite = ClanData.GetClanEmblem(current.emblemID);
    this.UpdateDonationButtonState();
  }

  private void UpdateDonationButtonState()
  {
    this.donationButton.interactable = ClanData.Current.HasAbility(ClanAbilityType.Donating);
  }
}
