/*
 * Fills the arena-up popup for a newly reached arena: the header, level labels, previous and next
 * medal thresholds, request and donate amounts, and card slots for units introduced in that arena.
 * Tapping a card opens the info popup. Close runs the stored callback before it hides the popup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ArenaUpPopupHandler : MonoBehaviour
{
    [SerializeField] private Text arenaTF;
    [SerializeField] private Text arenaLevelTF;
    [SerializeField] private Text towerLevelTF;
    [SerializeField] private CardHandler[] newCards;
    [SerializeField] private Text commonRequestAmountTF;
    [SerializeField] private Text rareRequestAmountTF;
    [SerializeField] private Text commonDonateAmountTF;
    [SerializeField] private Text rareDonateAmountTF;
    [SerializeField] private Text perviousArenaTF;
    [SerializeField] private Text nextArenaTF;
    [SerializeField] private GameObject nextArenaMedalIcon;
    [SerializeField] private CardInfoPopupHandler cardInfoDisplay;

    private int arenaLevel = 0;
    private System.Action callback;

    public void Initialise(arenaData data, Action callback)
    {
        this.callback = callback;
        arenaLevel = data.Arena;

        arenaLevelTF.text = arenaLevel.ToString();
        towerLevelTF.text = arenaLevel.ToString();

        // The header that mentions a new sector is used only while the arena number is below the
        // campaign count.
        if (arenaLevel < GlobalAppData.instance.globalVariableDictionary.campaignCount())
        {
            arenaTF.text = StringUtility.GetLocalizedString("newArenaAndSectorHeader");
        }
        else
        {
            arenaTF.text = StringUtility.GetLocalizedString("newArenaHeader");
        }

        perviousArenaTF.text = data.GoDown.ToString();
        nextArenaTF.text = data.GoUp.ToString();

        // A GoUp above 9000 is treated as having no next arena: the next label shows the
        // highest-arena text and the medal icon is hidden.
        if(data.GoUp > 9000)
        {
            nextArenaTF.text = StringUtility.GetLocalizedString("arenaUpPopup_highestArenaReached");
            nextArenaMedalIcon.SetActive(false);
        }

        commonRequestAmountTF.text = data.requestAmountCommon.ToString();
        commonDonateAmountTF.text = data.donateAmountCommon.ToString();
        rareRequestAmountTF.text = data.requestAmountRare.ToString();
        rareDonateAmountTF.text = data.donateAmountRare.ToString();

        findNewCardsForThisArena();
    }

    private void findNewCardsForThisArena()
    {
        List<unitData> unitsForThisArena = new List<unitData>();
        foreach (unitData unit in GlobalAppData.instance.units)
        {
            // Only active units from exactly this arena with a non-negative rarity count as new
            // cards.
            if (unit.bActive && unit.arena == arenaLevel && unit.rarity >= 0)
            {
                unitsForThisArena.Add(unit);
            }
        }

        // Slots from the unit count onward are hidden first, and then the leading slots are
        // filled. With 2 units and 4 slots, slots 2 and 3 are hidden and slots 0 and 1 are shown.
        // Units beyond the slot count are not shown.
        for (int i = unitsForThisArena.Count; i < newCards.Length; i++)
        {
            newCards[i].gameObject.SetActive(false);
        }
        for (int i = 0; i < unitsForThisArena.Count; i++)
        {
            if (i < newCards.Length)
            {
                newCards[i].gameObject.SetActive(true);
                newCards[i].InitialiseForOpponent(unitsForThisArena[i], 1, OpenUnitInfo);
            }
        }
    }

    private void OpenUnitInfo(unitData unit, int index)
    {
        // The index passed back by the card is not used here.
        cardInfoDisplay.InitialiseForOpponent(unit, 1, 0);
    }

    public void Close()
    {
        if (callback != null)
        {
            callback();
        }
        this.gameObject.SetActive(false);
    }
}
