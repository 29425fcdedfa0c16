/*
 * Displays one card slot: the icon, cost badge, level label, upgrade display, rarity colours and a
 * lock or status line, each skipped when its reference is unset. Separate initialisers cover the
 * player's own collection, an opponent's card at a given level, a card seen through a clan
 * member's profile, an empty slot, and a commander. Each stores its unit or commander and a click
 * callback in fields, and OnClick later passes those back. Levels come from UpdateLevelDisplay,
 * which shows an explicit level or looks the unit up in a profile.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CardHandler : MonoBehaviour
{
    [SerializeField] private GameObject costDisplay;
    [SerializeField] private Text costTF;
    [SerializeField] protected Image iconHolder;
    [SerializeField] private CardColorSetter ColorSetter;

    [SerializeField] protected Text arenaLockTF;

    [SerializeField] private GameObject levelDisplay;
    [SerializeField] protected Text levelTF;
    [SerializeField] private CardUpgradeDisplay upgradeDisplay;

    /// <summary>
    /// OnClick passes this back as the second callback argument, and InitialiseForOpponent
    /// overwrites it with the card level.
    /// </summary>
    [SerializeField] private int index = -1;

    private unitData unit;
    protected CommanderData commander;

    private Action<unitData, int> onClickCallback;
    protected Action<string> commanderCallback;

    [SerializeField] private LocalisationEntry unlockArenaLocalisation;
    [SerializeField] private LocalisationEntry levelLocalisation;

    public void Initialise(unitData data, Action<unitData, int> callback, bool isThisHeroesSpecialUnit = false)
    {
        // The callback is stored before delegating, so a fallback to InitialiseBlank keeps it.
        this.onClickCallback = callback;
        Initialise(data, isThisHeroesSpecialUnit);
    }

    public void InitialiseForOpponent(unitData data, int level, Action<unitData, int> callback, int skinIndex = 0)
    {
        this.unit = data;
        unitID = unit.uniqueID;
        this.onClickCallback = callback;
        // The level is also stored as the click index, so the callback receives the level rather
        // than a slot position.
        this.index = level;

        // For a skin index above 0, the icon comes from the unit's skin id but its tint is left as
        // it was, because UpdateIconForSkin sets no colour. Otherwise the base unit icon is shown
        // in white.
        if (skinIndex > 0)
        {
            string skinID = data.GetSkinForIndex(skinIndex);
            UpdateIconForSkin(skinID);
        }
        else
        {
            SetIcon(unit.uniqueID, Color.white);
        }

        // An explicit level is shown without checking any profile.
        UpdateLevelDisplay(level);

        if (costDisplay != null)
        {
            costDisplay.gameObject.SetActive(unit.cost > 0);
            costTF.text = unit.cost.ToString();
        }

        if (upgradeDisplay != null)
        {
            upgradeDisplay.InitialiseBlank();
        }

        if (ColorSetter != null)
        {
            ColorSetter.SetColorsForRarity(unit.rarity);
        }

        if (arenaLockTF != null)
        {
            arenaLockTF.text = string.Empty;
        }
    }

    public void InitialiseForClan(unitData data, Action<unitData, int> callback, ProfileData clanProfile)
    {
        this.unit = data;
        this.onClickCallback = callback;

        // Skin and ownership come from the clan member's profile. An owned card uses its chosen
        // skin in white, and an unowned card uses skin 0 in grey.
        var skinIndex = 0;
        if (clanProfile.cardCollection.ContainsKey(this.unit.uniqueID))
        {
            skinIndex = clanProfile.cardCollection[this.unit.uniqueID].skinIndex;
        }

        SetIcon(this.unit.GetSkinForIndex(skinIndex),
            clanProfile.cardCollection.ContainsKey(this.unit.uniqueID) ? Color.white : Color.grey);

        if (ColorSetter != null)
        {
            ColorSetter.SetColorsForRarity(unit.rarity);
        }
        
        // Passing -1 makes the level lookup use the clan profile's collection.
        UpdateLevelDisplay(-1, clanProfile);

        if (costDisplay != null)
        {
            costDisplay.gameObject.SetActive(unit.cost > 0);
            costTF.text = this.unit.cost.ToString();
        }

        if (upgradeDisplay != null)
        {
            upgradeDisplay.Initialise(unit.uniqueID, clanProfile);
        }
    }

    public void InitialiseBlank(Action<unitData, int> callback = null)
    {
        this.onClickCallback = callback;
        // Clearing unit makes UpdateLevelDisplay hide the level label.
        this.unit = null;
        unitID = string.Empty;

        this.SetIcon("ud_0_00", Color.white);

        if (this.ColorSetter != null)
        {
            this.ColorSetter.SetColorsForRarity(0);
        }

        UpdateLevelDisplay();

        if (this.costDisplay != null)
        {
            this.costDisplay.SetActive(false);
        }

        if (this.upgradeDisplay != null)
        {
            this.upgradeDisplay.InitialiseBlank();
        }
    }

    public void Initialise(unitData unit, bool isThisHeroesSpecialUnit = false)
    {
        this.unit = unit;
        if (unit != null)
        {
            unitID = unit.uniqueID;
        }
        
        // A null unit or an empty id falls back to a blank card that keeps the current callback.
        if (this.unit == null || string.IsNullOrEmpty(this.unit.uniqueID))
        {
            InitialiseBlank(this.onClickCallback);
            return;
        }

        // Hero cards show the player's hero level, and other cards show their collection level.
        if (unit.cardType.Equals("Hero"))
        {
            UpdateLevelDisplay(GlobalAppData.instance.GetPlayerLevelInfo().herounitLevel);
        }
        else
        {
            UpdateLevelDisplay();
        }

        if (GlobalAppData.instance.playerProfile.cardCollection.ContainsKey(unit.uniqueID))
        {
            int skinIndex = GlobalAppData.instance.playerProfile.cardCollection[unit.uniqueID].skinIndex;

            // An owned Special card that is not the current hand's special unit is shown locked:
            // greyed, with a message naming its general. This does not apply when the caller marks
            // it as the hero's own special unit. The early return happens only when the lock label
            // exists; without it, the card falls through to the owned display below.
            if (!isThisHeroesSpecialUnit && unit.cardType == "Special" && GlobalAppData.instance.playerProfile.hands[GlobalAppData.instance.playerProfile.currentHand].specialUnitID != unit.uniqueID)
            {
                if (arenaLockTF != null)
                {
                    SetIcon(unit.GetSkinForIndex(skinIndex), Color.grey);
                    arenaLockTF.text = string.Format(StringUtility.GetLocalizedString("specialUnitLocked"), this.unit.generalName);

                    if (this.costDisplay != null)
                    {
                        this.costDisplay.gameObject.SetActive(unit.cost > 0);
                        this.costTF.text = unit.cost.ToString();
                    }

                    if (this.ColorSetter != null)
                    {
                        ColorSetter.SetColorsForRarity(unit.rarity);
                    }

                    if (this.upgradeDisplay != null)
                    {
                        UpdateLevelDisplay();
                        upgradeDisplay.Initialise(unit.uniqueID);
                    }

                    return;
                }
            }
            else
            {
                if (arenaLockTF != null)
                {
                    SetIcon(unit.GetSkinForIndex(skinIndex), Color.white);
                    arenaLockTF.text = string.Empty;
                }

                if (this.upgradeDisplay != null)
                {
                    // Hero cards skip this call, so the hero level set above is kept.
                    if (!unit.cardType.Equals("Hero"))
                    {
                        UpdateLevelDisplay();
                    }
                    upgradeDisplay.Initialise(unit.uniqueID);
                }
            }
            
            // Every owned card that reaches this point ends with a white skin icon, its cost, the
            // upgrade display, rarity colours and an empty lock line.
            SetIcon(unit.GetSkinForIndex(skinIndex), Color.white);
            if (costDisplay != null)
            {

                costDisplay.gameObject.SetActive(unit.cost > 0);
                costTF.text = unit.cost.ToString();
            }

            if (this.upgradeDisplay != null)
            {
                upgradeDisplay.Initialise(unit.uniqueID);
            }

            if (this.ColorSetter != null)
            {
                ColorSetter.SetColorsForRarity(unit.rarity);
            }

            if (arenaLockTF != null)
            {
                arenaLockTF.text = string.Empty;
            }
        }
        else
        {
            // For an unowned card, a plain slot with no callback and no lock label shows a white
            // icon. Otherwise the icon is grey unless the rarity is -1.
            if (null == onClickCallback && null == arenaLockTF)
            {
                SetIcon(unit.uniqueID, Color.white);
            }
            else
            {
                SetIcon(unit.uniqueID, unit.rarity == -1 ? Color.white : Color.grey);
            }

            if (arenaLockTF != null)
            {
                int arenaLevel = GlobalAppData.instance.getArenaLevel();
                // Inactive coming-soon units show the coming-soon text. Otherwise the lock line is
                // empty once the player's arena reaches the unit's arena. With player arena 3 and
                // unit arena 5, it reads the unlock text followed by 5.
                if (unit.bComingSoon && !unit.bActive)
                {
                    arenaLockTF.text = StringUtility.GetLocalizedString("comingSoon");
                }
                else
                {
                    arenaLockTF.text = arenaLevel >= unit.arena ? string.Empty : unlockArenaLocalisation.localisedString + " " + unit.arena.ToString();
                }
            }

            if (costDisplay != null)
            {
                costDisplay.gameObject.SetActive(unit.cost > 0);
                costTF.text = unit.cost.ToString();
            }

            if (ColorSetter != null)
            {
                ColorSetter.SetColorsForRarity(unit.rarity);
            }

            // Units with a negative rarity get a full upgrade display, and all others get a blank
            // one.
            if (unit.rarity < 0)
            {
                if (upgradeDisplay != null)
                {
                    upgradeDisplay.Initialise(unit.uniqueID);
                }
            }
            else if (upgradeDisplay != null)
            {
                upgradeDisplay.InitialiseBlank();
            }
        }
    }

    public void Initialise(CommanderData data, Action<string> callback)
    {
        // Commander cards use the separate string callback, and neither the unit field nor the
        // level display is touched here.
        this.commander = data;
        this.commanderCallback = callback;

        SetIcon(data.uniqueID, Color.white);

        if (costDisplay != null)
        {
            costDisplay.SetActive(false);
        }

        if (upgradeDisplay != null)
        {
            upgradeDisplay.gameObject.SetActive(false);
        }
        // An inactive commander hides the whole card.
        this.gameObject.SetActive(commander.bActive);
    }

    private void SetIcon(string id, Color colour)
    {
        if (iconHolder != null)
        {
            iconHolder.gameObject.SetActive(true);
            // The id may be a unit id or a skin id, and both are resolved through GetUnitIcon.
            iconHolder.sprite = GlobalAppData.instance.GetUnitIcon(id);
            iconHolder.color = colour;
        }
    }

    public void UpdateIconForSkin(string id)
    {
        if (iconHolder != null)
        {
            iconHolder.gameObject.SetActive(true);
            iconHolder.sprite = GlobalAppData.instance.GetUnitIcon(id);
        }
    }

    /// <summary>
    /// A level of -1 means no explicit level was given. The level is then read from
    /// alternateProfile, or from the player's profile when that is null, and it stays hidden for a
    /// card not in that collection. An explicit level 7 shows the level text followed by 7.
    /// </summary>
    private void UpdateLevelDisplay(int level = -1, ProfileData alternateProfile = null)
    {
        if (levelDisplay != null)
        {
            // The label is hidden first, so every exit that does not show it leaves it hidden,
            // including when no unit is set.
            levelDisplay.SetActive(false);
            if (unit == null)
            {
                return;
            }

            if (level != -1)
            {
                this.levelDisplay.SetActive(true);
                this.levelTF.text = this.levelLocalisation.localisedString + " " + level.ToString();
            }
            else
            {
                ProfileData profile = alternateProfile == null ? GlobalAppData.instance.playerProfile : alternateProfile;
                if (profile.cardCollection.ContainsKey(unit.uniqueID))
                {
                    CardCollectionInfo info = profile.cardCollection[unit.uniqueID];
                    level = info.level;
                    if (levelTF != null)
                    {
                        levelDisplay.SetActive(true);
                        levelTF.text = this.levelLocalisation.localisedString + " " + level.ToString();
                    }
                }
                else
                {
                    levelDisplay.SetActive(false);
                    levelTF.text = string.Empty;
                }
            }
        }
    }

    /// <summary>
    /// The collection, opponent and blank initialisers set this, and the blank one sets it to
    /// empty.
    /// </summary>
    public string unitID { get; private set; }

    public void OnClick()
    {
        // The two callbacks are checked separately, so each one that is set is invoked. The
        // commander callback receives only the commander's id.
        if (onClickCallback != null)
        {
            onClickCallback(unit, index);
        }
        if (commanderCallback != null)
        {
            commanderCallback(commander.uniqueID);
        }
    }
}
