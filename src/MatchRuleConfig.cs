/*
 * Checks whether the player's profile meets a special rule's requirements, separately for entering
 * a match and for joining a challenge. Setup stores the rule data and rebuilds both condition
 * checkers. Conditions are added only when the rule type includes the SpecificGenerals flag. Setup
 * must be called before either check.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Warzone;


public class MatchRuleConfig
{
    SpecialRuleData CurrentData;

    ConditionChecker<ProfileData> ProfileValidForMatchChecker;
    ConditionChecker<ProfileData> ProfileValidForChallengeChecker;

    public MatchRuleConfig()
    {

    }

    public void Setup(SpecialRuleData data)
    {
        CurrentData = data;

        SetupProfileCheckers();
    }

    public bool ProfileValidForChallenge()
    {
        return ProfileValidForChallengeChecker.Evaluate(GlobalAppData.instance.playerProfile);
    }

    public bool ProfileValidForMatch()
    {
        return ProfileValidForMatchChecker.Evaluate(GlobalAppData.instance.playerProfile);
    }

    void SetupProfileCheckers()
    {
        ProfileValidForMatchChecker = new ConditionChecker<ProfileData>();
        ProfileValidForMatchChecker.Setup();

        ProfileValidForChallengeChecker = new ConditionChecker<ProfileData>();
        ProfileValidForChallengeChecker.Setup();

        // HasFlag lets one rule carry several rule types at once; only SpecificGenerals adds
        // conditions here.
        SpecialMatchRuleType ruleType = CurrentData.GetRuleType();

        if (ruleType.HasFlag(SpecialMatchRuleType.SpecificGenerals))
        {
            ProfileValidForMatchChecker.AddCondition("HasGeneralInDeck", (profileInfo) =>
                {
                    // The match check looks only at the general of the currently selected deck; an
                    // empty list of needed generals makes it false.
                    HandData currentDeck = profileInfo.hands[profileInfo.currentHand];

                    List<String> neededGenerals = CurrentData.GetNeededGenerals();

                    bool hasGeneral = false;

                    foreach (String general in neededGenerals)
                    {
                        if (general == currentDeck.generalID)
                        {
                            hasGeneral = true;
                            break;
                        }
                    }

                    return hasGeneral;
                });

            ProfileValidForChallengeChecker.AddCondition("HasGeneral", (profileInfo) =>
                {
                    // The challenge check passes if the commander collection holds any one of the
                    // needed generals, even when that general is not in the active deck.
                    List<String> neededGenerals = CurrentData.GetNeededGenerals();

                    bool hasGeneral = false;

                    foreach (String general in neededGenerals)
                    {
                        if (profileInfo.CommanderCollection.Contains(general))
                        {
                            hasGeneral = true;
                            break;
                        }
                    }

                    return hasGeneral;
                });
        }
    }
}
