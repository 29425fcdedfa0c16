/*
 * Fills a deck view: commander card, hero unit card, special unit card, the row of unit cards and
 * the average cost. Three entry points share the same private setters and differ in whose data
 * they show. Initialise shows the local player's hand, InitialiseForOtherPlayer shows another
 * profile's current hand at that player's card levels, and InitialiseForClan fills only the unit
 * row. The otherPlayerProfileData field carries that choice into the setters, so each entry point
 * sets it before calling them.
 */
using UnityEngine;
using UnityEngine.UI;

public class HandDisplayHandler : MonoBehaviour
{
	[SerializeField] private CardHandler currentGeneral;
	[SerializeField] private CardHandler currentHeroUnit;
	[SerializeField] private CardHandler currentSpecialUnit;
	[SerializeField] private CardHandler[] currentPlayerHand;

	[SerializeField] private Text commanderNameTF;
	[SerializeField] private Text averageCostTF;


    /// <summary>
    /// Null means the local player's own hand; the setters then use plain card setup and may update
    /// the stored special unit selection.
    /// </summary>
    private ProfileData otherPlayerProfileData;

	public void Initialise(HandData hand, System.Action<string> commanderClickFunc, System.Action<unitData,int> heroUnitClickFunc, System.Action<unitData, int> specialUnitFunc, System.Action<unitData, int> unitClickFunc)
	{
        // Cleared first so that a view reused after showing another player goes back to local
        // cards.
        otherPlayerProfileData = null;
        SetGeneralIcons(hand.generalID, commanderClickFunc, heroUnitClickFunc);
        SetSpecialUnit(hand.generalID, hand.specialUnitID, specialUnitFunc);
        SetUnitCards(hand.unitIDs, unitClickFunc);
	}

    public void InitialiseForOtherPlayer(ProfileData profile, System.Action<string> commanderClickFunc, System.Action<unitData, int> heroUnitClickFunc, System.Action<unitData, int> specialUnitFunc, System.Action<unitData, int> unitClickFunc)
    {
        otherPlayerProfileData = profile;
        HandData hand = profile.hands[profile.currentHand];
        SetGeneralIcons(hand.generalID, commanderClickFunc, heroUnitClickFunc);
        SetSpecialUnit(hand.generalID, hand.specialUnitID, specialUnitFunc);
        SetUnitCards(hand.unitIDs, unitClickFunc);
    }

    //this is super clan specific, maybe refactor at a later stage when more accurate
    public void InitialiseForClan(ProfileData profile, System.Action<unitData, int> specialUnitFunc, System.Action<unitData, int> unitClickFunc)
    {
        otherPlayerProfileData = profile;
        HandData hand = profile.hands[profile.currentHand];
        SetUnitCards(hand.unitIDs, unitClickFunc, true);
    }

    #region Private functions

    private void SetGeneralIcons(string generalID, System.Action<string> commanderClickFunc, System.Action<unitData, int> heroUnitClickFunc)
    {
        // Without a commander, both the commander slot and the hero slot are shown blank.
        if (!string.IsNullOrEmpty(generalID))
        {
            CommanderData data = GlobalAppData.instance.commanderDataDictionary[generalID];
            currentGeneral.Initialise(data, commanderClickFunc);
            if (commanderNameTF != null)
            {
                commanderNameTF.text = StringUtility.GetLocalizedString(data.uniqueID + "_name");
            }

            // The hero card comes from the commander's heroUnitInstanceID, not from the hand.
            string uniqueID = data.heroUnitInstanceID;
            unitData heroUnitdata = GlobalAppData.instance.unitsDictionary.GetValueOrNull(uniqueID);
            currentHeroUnit.Initialise(heroUnitdata, heroUnitClickFunc, false);

        }
        else
        {
            currentGeneral.InitialiseBlank(null);
            currentHeroUnit.InitialiseBlank(null);
        }
    }

    private void SetSpecialUnit(string generalID, string currentSpecialID, System.Action<unitData, int> unitClickFunc)
    {
        if (string.IsNullOrEmpty(generalID))
        {
            currentSpecialUnit.InitialiseBlank(null);
            return;
        }

        if (otherPlayerProfileData == null)
        {
            CommanderData data = GlobalAppData.instance.commanderDataDictionary[generalID];
            System.Collections.Generic.List<string> specialUnitList = data.GetHeroSpecialUnits();
            string specialUnitInstance = currentSpecialID;

            // For the local player, an empty or no-longer-valid selection is replaced with the
            // commander's first special unit and saved through ChangeSelectedSpecialUnit, so the
            // next display finds it valid.
            if (string.IsNullOrEmpty(currentSpecialID) || !specialUnitList.Contains(currentSpecialID))
            {
                specialUnitInstance = specialUnitList[0];
                GlobalAppData.instance.ChangeSelectedSpecialUnit(specialUnitInstance);
            }

            unitData specialUnitData = GlobalAppData.instance.unitsDictionary[specialUnitInstance];

            currentSpecialUnit.Initialise(specialUnitData, unitClickFunc, true);
        }
        else
        {
            // For another player a missing stored id falls back to the commander's first special
            // unit without being saved; a unit absent from their collection is shown at level 1.
            if (string.IsNullOrEmpty(currentSpecialID))
            {
                currentSpecialID = GlobalAppData.instance.commanderDataDictionary[generalID].GetHeroSpecialUnits()[0];
            }
            unitData specialUnitData = GlobalAppData.instance.unitsDictionary[currentSpecialID];
            int currentLvl = 1;
            if (otherPlayerProfileData.cardCollection.ContainsKey(currentSpecialID))
            {
                currentLvl = otherPlayerProfileData.cardCollection[currentSpecialID].level;
            }
            currentSpecialUnit.InitialiseForOpponent(specialUnitData, currentLvl, unitClickFunc);
        }
    }

    /// <summary>
    /// Cards are reset and redrawn on every call; an empty ID leaves a blank card and does not
    /// count toward the average.
    /// </summary>
    private void SetUnitCards(System.Collections.Generic.List<string> unitIDs, System.Action<unitData, int> unitClickFunc, bool bIsClan = false)
    {
        float totalCost = 0;
        int currentUnitCount = 0;

        //reset
        foreach (CardHandler card in currentPlayerHand)
        {
            // Resetting every card first, including its restart animation, clears cards left over
            // from a longer previous hand.
            card.InitialiseBlank(unitClickFunc);
            Animator cardAnimator = card.GetComponent<Animator>();
            if (cardAnimator != null)
            {
                cardAnimator.SetTrigger("restart");
            }
        }

        for (int i = 0; i < currentPlayerHand.Length; i++)
        {
            // Slots past the end of unitIDs stay blank; a hand of 6 IDs in an 8-card row blanks
            // the last two.
            if (i > unitIDs.Count - 1)
            {
                currentPlayerHand[i].InitialiseBlank(unitClickFunc);
                continue;
            }

            if (string.IsNullOrEmpty(unitIDs[i]))
            {
                continue;
            }

            unitData unitData = GlobalAppData.instance.unitsDictionary[unitIDs[i]];
            // The own hand uses plain card setup; another player's hand uses the clan or opponent
            // variant, depending on the entry point.
            if (otherPlayerProfileData == null)
            {
                currentPlayerHand[i].Initialise(unitData, unitClickFunc);
            }
            else
            {
                if (bIsClan)
                {
                    // Other players' levels are read straight from their card collection, so every
                    // unit in the hand needs an entry there.
                    int unitLvl = otherPlayerProfileData.cardCollection[unitData.uniqueID].level;
                    currentPlayerHand[i].InitialiseForClan(unitData, unitClickFunc, otherPlayerProfileData);
                }
                else
                {
                    int unitLvl = otherPlayerProfileData.cardCollection[unitData.uniqueID].level;
                    currentPlayerHand[i].InitialiseForOpponent(unitData, unitLvl, unitClickFunc);
                }
            }
            totalCost += unitData.cost;
            currentUnitCount += 1;
        }

        if (averageCostTF != null)
        {
            // Averages only the cards shown: costs 3, 4 and 5 give 12 / 3 = 4, printed as "4.0".
            float averageCost = totalCost / currentUnitCount;
            averageCostTF.text = averageCost.ToString("0.0");
        }
    }

    #endregion

}
