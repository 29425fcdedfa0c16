using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// Summary shown after an upgrade, with the unit's stats at its new level.
/// </summary>
public class CardUpgradePopupHandler : MonoBehaviour
{
    [SerializeField]
    private CardHandler unitCard;
    [SerializeField]
    private Text unitName;
    [SerializeField]
    private CoreStatsDisplayHandler coreStats;
    [SerializeField]
    private WeaponDisplayElement[] weaponDisplayElements;
    [SerializeField]
    private UpgradePopupLevelDisplay levelDisplay;

    public void Initialise(unitData unit, ProfileData alternateProfile = null)
    {
        this.gameObject.SetActive(true);
        ProfileData profileToUse = alternateProfile == null ? GlobalAppData.instance.playerProfile : alternateProfile;


        unitCard.Initialise(unit, false);
        unitName.text = StringUtility.GetLocalizedString(unit.uniqueID + "_name");

        //get current card's level for display and copy cost display
        int starting_level = profileToUse.cardCollection[unit.uniqueID].level;
        int display_level = unit.TotalLevel(starting_level);

        //since we're on the after-upgrade screen. we want the cost of the previous level before the upgrade (In order to give a full display of costs)
        UpgradeInformation upInfo = GlobalAppData.instance.GetUpgradeInfo(unit.uniqueID, starting_level - 1);

        levelDisplay.Initialise(starting_level, upInfo.upgInfo.cardCost);
        coreStats.InitialiseAndShowUpgradeInfo(unit, display_level, true, profileToUse);
        //deactivate all of the weapons before you start doing stuff - this way
        //we don't end up getting the wrong weapons on screen.
        for (int i = 0; i < weaponDisplayElements.Length; i++)
        {
            weaponDisplayElements[i].gameObject.SetActive(false);
        }
        // These two units show the weapons of the unit they spawn.
        if (unit.uniqueID == "ud_3_08" || unit.uniqueID == "ud_3_14")
        {
            unit = GlobalAppData.instance.unitsDictionary[unit.spawnUnitId];
        }

        if (!string.IsNullOrEmpty(unit.attacks))
        {
            char[] split = new char[1];
            split[0] = ':';
            string[] attackUids = unit.attacks.Split(split);
            attackData weaponData;
            IUniqueId modContaining;
            for (int i = 0; i < attackUids.Length; i++)
            {
                weaponData = GlobalAppData.instance.weaponsDictionary[attackUids[i]];
                modContaining = GlobalAppData.instance.weaponEffectsDictionary[weaponData.actionDataID];

                weaponDisplayElements[i].gameObject.SetActive(true);
                var spellLifeTime = unit.entityType == StringConstants.CARD_SPELL ? unit.lifetime : 0;
                // Weapons show the new total level, with upgrade changes marked.
                weaponDisplayElements[i].InitialiseAndShowUpgrades(modContaining, weaponData, display_level, true, spellLifeTime);
            }
        }
    }

    public void Close()
    {
        this.gameObject.SetActive(false);
    }

}
