/*
 * Shows a single localised message in a dialogue box and closes in two steps. While the text is
 * still animating, ClosePopup only skips the animation; a later call, or a forced one, runs the
 * callback and hides the popup. The close area is shown only when a callback is supplied.
 */
using System;
using UnityEngine;

public class TalkingHeadUIPopupHandler : MonoBehaviour {

    [SerializeField] private TutorialDialogueBoxHandler dialogueBox;
    [SerializeField] private string textID;
    [SerializeField] private GameObject closeVolume;

    private Action callback;

    public void Initialise(string textID, Action callback) {

        this.textID = textID;
        closeVolume.SetActive(callback != null);
        this.callback = callback;
        gameObject.SetActive(true);

        if (dialogueBox != null) {
            dialogueBox.SetupForSingleMessage(GetLocalisedText());
        }
    }

    private string GetLocalisedText() {

        if (!string.IsNullOrEmpty(textID)) {
            return StringUtility.GetLocalizedString(textID); 
        }
        Debug.LogWarning(" NO VALID LOCALISATION ASSIGNED TO TALKING HEAD POPUP");

        return string.Empty;
    }

    public void ClosePopup(bool bForce = false) {
        if (bForce || dialogueBox.IsFinished) {
            if (callback != null) callback();
            gameObject.SetActive(false);
        }
        else {
            dialogueBox.SkipTextAnimation();
        }
    }
}
