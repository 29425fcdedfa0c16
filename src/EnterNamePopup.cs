/*
 * Collects a player name. OnEditComplete checks the text and stores the result. SetPlayerName then
 * either saves the name to the profile on the server or clears the field and shows an error popup.
 * After a successful save the popup closes, reports true to the callback and logs a new user flow
 * step; after a failed save the confirm button is enabled again.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class EnterNamePopup : MonoBehaviour {

	private Action<bool> callback;
	
	[SerializeField] private InputField input;
	[SerializeField] private Button nameConfirmButton;
	private bool bRegexPass;
	[SerializeField] private string termsOfServiceURL = "http://www.studio.example/terms-of-service/";

    public void Initialise(Action<bool> callback) {
        this.callback = callback;
        gameObject.SetActive(true);
    }

	public void ShowTermsOfService()
	{
		Application.OpenURL(termsOfServiceURL);
	}
    
	// validate name before allowing confirm button to be pressed
	public void OnEditComplete() {
		string playerName = input.text;
		
		bRegexPass = false;
		// ensure no special characters are submittied 
		if(!string.IsNullOrEmpty(playerName) && !System.Text.RegularExpressions.Regex.IsMatch(playerName, "[^a-zA-Z0-9ÄÖÜäöü]")) {
				bRegexPass = true;
		}
	}

    public void SetPlayerName() {
		// bRegexPass holds the result of the last OnEditComplete call, so that check must run
		// after the final edit.
		if(bRegexPass) {
	        string playerName = " ";
	        playerName = input.text;
	        nameConfirmButton.interactable = false;
	        GlobalAppData.instance.playerProfile.username = playerName;
	        GlobalAppData.instance.SaveProfileToServer(OnProfileSaveComplete);
		}
		else {
			input.text = string.Empty;
		
			// launch popup if we can
			if(UIManager.instance != null) {
				var popupData = new PopupData();
				popupData.bCancel = false;
				popupData.callback = null;
				popupData.headerText = StringUtility.GetLocalizedString("Err_header");
				popupData.bodyText = StringUtility.GetLocalizedString("Err_wrongPlayerName");
				if(GlobalAppData.instance != null) {
					GlobalAppData.instance.ShowPopup(popupData);
				}
			}
		}
    }

    void OnProfileSaveComplete(bool bSuccess) {
        if(bSuccess) {
            if(callback != null) {
                callback(true);
            }
            callback = null;
			gameObject.SetActive(false);
			GlobalAnalyticsManager.PostMenuNewUserFlow(NewUserFlowStep.NameEntered, GameAnalyticsSDK.GAProgressionStatus.Start);
        }
        else {
            nameConfirmButton.interactable = true;
        }
    }
}
