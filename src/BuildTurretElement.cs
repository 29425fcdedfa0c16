/*
 * Fills a turret card with the icon, localized name and description, and combat stats for one
 * turret type at a given level. It then chains to a second instance of the same component that
 * previews the next level. Button commands write the choice into the clan's turret slot at the
 * stored index: building a new turret, switching the type of an existing one, or upgrading its
 * level, after which the card re-initialises itself. Initialise must run before OnButtonPress,
 * since the commands read the stored turret data, level and slot index.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class BuildTurretElement : MonoBehaviour
{
  [SerializeField]
  private Image itemIcon;
  [SerializeField]
  private Text levelTF;
  [SerializeField]
  private Text itemNameTF;
  [SerializeField]
  private Text itemDescriptionTF;
  [SerializeField]
  private Text costTF;
  [SerializeField]
  private Text healthTF;
  [SerializeField]
  private Text rangeTF;
  [SerializeField]
  private Text fireRateTF;
  [SerializeField]
  private Text damageRadiusTF;
  [SerializeField]
  private Text damageTF;
  [SerializeField]
  private Text dpsTF;
  [SerializeField]
  private BuildTurretElement nextLevelTurret;
  [SerializeField]
  private GameObject nextLevelArrow;
  [SerializeField]
  private GameObject upgradeButton;
  [SerializeField]
  private BuildingPlotSelectionHandler switchTurretPopup;
  private unitData turretInfo;
  private int level;
  private int clanTurretIndex;

  public void Initialise(unitData turretData, int level, int index)
  {
    this.turretInfo = turretData;
    this.level = level;
    this.clanTurretIndex = index;
    // Level 1 uses the plain icon name and higher levels add the level, so level 3 loads
    // "UnitIcons/<id>_3_icon".
    if (level > 1)
      this.itemIcon.sprite = Resources.Load<Sprite>("UnitIcons/" + turretData.uniqueID + "_" + (object) level + "_icon");
    else
      this.itemIcon.sprite = Resources.Load<Sprite>("UnitIcons/" + turretData.uniqueID + "_icon");
    this.levelTF.text = StringUtility.GetLocalizedString("level") + " " + (object) level;
    if ((UnityEngine.Object) this.itemNameTF != (UnityEngine.Object) null)
      this.itemNameTF.text = StringUtility.GetLocalizedString(turretData.uniqueID + "_name");
    if ((UnityEngine.Object) this.itemDescriptionTF != (UnityEngine.Object) null)
      this.itemDescriptionTF.text = StringUtility.GetLocalizedString(turretData.uniqueID + "_desc");
    // Stats come only from the first entry of the colon-separated attacks string, and that
    // attack's effect must be a damageData or the cast below throws.
    string[] strArray = turretData.attacks.Split(':');
    attackData attackData = GlobalAppData.instance.weaponsDictionary[strArray[0]];
    damageData damageData = (damageData) GlobalAppData.instance.weaponEffectsDictionary[attackData.actionDataID];
    this.healthTF.text = turretData.TotalMaxHealth(level).ToString();
    this.rangeTF.text = attackData.range.ToString();
    this.fireRateTF.text = attackData.attackSpeed.ToString();
    this.damageRadiusTF.text = damageData.areaDamageRadius.ToString();
    // When a max damage exists, damage and DPS show as "min - max" ranges. DPS divides damage by
    // attackSpeed, so damage 20 with attackSpeed 0.5 shows 40.
    if (damageData.TotalMaxDamage(level) > 0)
    {
      this.damageTF.text = damageData.TotalDamage(level).ToString() + " - " + damageData.TotalMaxDamage(level).ToString();
      this.dpsTF.text = ((float) damageData.TotalDamage(level) / attackData.attackSpeed).ToString() + " - " + ((float) damageData.TotalMaxDamage(level) / attackData.attackSpeed).ToString();
    }
    else
    {
      this.damageTF.text = damageData.TotalDamage(level).ToString();
      this.dpsTF.text = ((float) damageData.TotalDamage(level) / attackData.attackSpeed).ToString();
    }
    // Without a preview slot assigned, the method stops here and the upgrade button and arrow keep
    // whatever state they had.
    if (!((UnityEngine.Object) this.nextLevelTurret != (UnityEngine.Object) null))
      return;
    // Level 5 is the cap. Below it the preview shows level + 1 and runs its own chain into its own
    // preview slot, if it has one. At 5 the preview, upgrade button and arrow are hidden.
    if (level < 5)
    {
      this.nextLevelTurret.Initialise(turretData, level + 1, index);
      this.nextLevelTurret.gameObject.SetActive(true);
    }
    else
    {
      this.nextLevelTurret.gameObject.SetActive(false);
      this.upgradeButton.gameObject.SetActive(false);
      this.nextLevelArrow.gameObject.SetActive(false);
    }
  }

  public void OnButtonPress(string cmd)
  {
    switch (cmd)
    {
      case "build":
        // A slot at level 0 is treated as empty and gets a fresh entry at this card's level.
        // Otherwise only the type changes and the slot keeps its existing level.
        if (ClanData.Current.turrets[this.clanTurretIndex].level == 0)
        {
          Debug.LogWarning((object) "Building Turret");
          ClanData.Current.turrets[this.clanTurretIndex] = new CardCollectionInfo()
          {
            uniqueID = this.turretInfo.uniqueID,
            level = this.level
          };
          // The popup is found in the scene on first use and cached in the field for later
          // presses.
          if ((UnityEngine.Object) this.switchTurretPopup != (UnityEngine.Object) null)
          {
            this.switchTurretPopup.gameObject.SetActive(false);
            break;
          }
          this.switchTurretPopup = UnityEngine.Object.FindObjectOfType<BuildingPlotSelectionHandler>();
          this.switchTurretPopup.gameObject.SetActive(false);
          break;
        }
        Debug.LogWarning((object) "Switch Turret");
        ClanData.Current.turrets[this.clanTurretIndex].uniqueID = this.turretInfo.uniqueID;
        if ((UnityEngine.Object) this.switchTurretPopup != (UnityEngine.Object) null)
        {
          this.switchTurretPopup.gameObject.SetActive(false);
          break;
        }
        this.switchTurretPopup = UnityEngine.Object.FindObjectOfType<BuildingPlotSelectionHandler>();
        this.switchTurretPopup.gameObject.SetActive(false);
        break;
      case "upgrade":
        Debug.LogWarning((object) "Upgrade Turret");
        // Both the clan slot and the local level rise before redrawing, so the card and its
        // preview move up one level together.
        ++ClanData.Current.turrets[this.clanTurretIndex].level;
        ++this.level;
        this.Initialise(this.turretInfo, this.level, this.clanTurretIndex);
        break;
      case "openSwitch":
        Debug.LogWarning((object) "Open Switch Turret");
        // Hands the slot index, level and turret type to the switch popup, then hides this card.
        this.switchTurretPopup.Initialise(this.clanTurretIndex, this.level, this.turretInfo.uniqueID);
        this.gameObject.SetActive(false);
        break;
      default:
        Debug.LogWarning((object) ("cmd not defined : " + cmd));
        break;
    }
  }
}
