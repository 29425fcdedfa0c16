/*
 * Fills the clan level-up popup from the current clan and the level config list each time it is
 * enabled. It then records the shown level in PlayerPrefs and clears the global level-up flag.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ClanCityLevelUpPopupHandler : MonoBehaviour
{
  [SerializeField]
  private Text clanLevelUpText;
  [SerializeField]
  private Text clanXPTF;
  [SerializeField]
  private Text nextLevelClanXPTF;
  [SerializeField]
  private Text levelTF;
  [SerializeField]
  private Image ImgClanEmblem;
  [SerializeField]
  private Image NewFeatureIcon;
  public List<Sprite> FeatureSprites;

  private void OnEnable()
  {
    ClanData current = ClanData.Current;
    // Runs only for levels above 1 and up to the config count; any other level just hides the
    // popup.
    if (current.clanLevel > 1 && (int) current.clanLevel <= GlobalAppData.instance.clanLevelConfigData.Count)
    {
      // For clan level 3 the index is 2. Entry 1 supplies the XP shown as complete; entry 2
      // supplies the done-text label and the feature icon ID.
      int index = current.clanLevel - 1;
      clanLevelConfig clanLevelConfig1 = GlobalAppData.instance.clanLevelConfigData[index - 1];
      clanLevelConfig clanLevelConfig2 = GlobalAppData.instance.clanLevelConfigData[index];
      this.clanLevelUpText.text = string.Format(StringUtility.GetLocalizedString(clanLevelConfig2.label + "_done"), (object) (int) current.maxPlayerCount);
      int xpNext = (int) clanLevelConfig1.xpNext;
      this.clanXPTF.text = xpNext.ToString() + "/" + xpNext.ToString();
      this.nextLevelClanXPTF.text = ((int) current.clanXP).ToString() + "/" + current.GetMaxXP().ToString();
      this.levelTF.text = StringUtility.GetLocalizedString("level") + " " + ((int) current.clanLevel).ToString();
      this.ImgClanEmblem.sprite = ClanData.GetClanEmblem((int) current.emblemID);
      // Find returns null when no sprite's name matches iconId, which leaves the icon with no
      // sprite.
      this.NewFeatureIcon.sprite = this.FeatureSprites.Find((System.Predicate<Sprite>) (x => x.name == clanLevelConfig2.iconId));
      // Saving happens only on this branch; a popup hidden by the level check records nothing and
      // keeps the flag set.
      PlayerPrefs.SetInt("clanLevelUpPopupShowenAtLevel", (int) current.clanLevel);
      GlobalAppData.instance.clanLevelUp = false;
    }
    else
      this.gameObject.SetActive(false);
  }
}
