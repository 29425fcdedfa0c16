/*
 * Adds a tutorial highlight to the mission panel. Activating a mission that was set up as active
 * calls ToggleHighlight half a second later, which shows the highlight only when no tutorial phase
 * is active. Any other activation change hides it at once.
 */
using UnityEngine;

public class Tutorial_MissionTargetInfoElement : MissionTargetInfoElement
{
    [SerializeField]
    private GameObject tutorialHighlight;
    
    public override void SetActivation(bool newActivationState)
    {
        base.SetActivation(newActivationState);
        if(newActivationState && bActive) {
            Invoke("ToggleHighlight", 0.5f);
        }
        else {
            tutorialHighlight.SetActive(false);
        }
    }

    void ToggleHighlight() {
        if (TutorialUIManager.bTutorialPhaseActive()) {
            tutorialHighlight.SetActive(false);
        } else {
            tutorialHighlight.SetActive(true);
        }
    }
}
