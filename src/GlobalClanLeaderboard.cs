/*
 * Requests the global clan leaderboard. When the response arrives it rebuilds the scroller with
 * one entry per clan, fills the prize displays and starts a countdown to the ladder's end time
 * that ticks once per second. A failed request shows an error popup and closes the panel. The
 * countdown stops when the ladder ends, on Close, and whenever the object is disabled.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class GlobalClanLeaderboard : MonoBehaviour {

	[SerializeField] private Transform scrollerContent;
	[SerializeField] private ClanScrollerEntry scrollerPrefab;
	[SerializeField] private Text timeRemainingTF;
	[SerializeField] private ClanInfoPopup clanInfoPopup;
	private LadderInfo ladderData = new LadderInfo();
	[SerializeField] private prizeDisplayHandler[] prizeDisplayHandlers;

	public void Initialise() {
		GlobalAppData.instance.RequestGlobalClanLeaderboard(PopulateScroller);
	}

	// populate
	private void PopulateScroller(bool bSuccess, List<ClanData> leaderboard, LadderInfo ladderRewardInfo) {
		
		int numScrollerChildren = scrollerContent.childCount;
		
        // destroy all items in scroller if applicable
		if(numScrollerChildren > 0) {
			// Old entries are removed before either outcome is handled, so a failed refresh leaves
			// the list empty.
			for(int i = numScrollerChildren - 1; i >= 0; i--) {
				GameObject.Destroy(scrollerContent.GetChild(i).gameObject);
			}
		}

        // show the leaderboard on success, otherwise show an error popup and close
        if (bSuccess)
        {
			//create all new elements
			foreach(ClanData clanData in leaderboard) {
				ClanScrollerEntry scrollerEntry = Instantiate(scrollerPrefab);
				scrollerEntry.Initialise(clanData, clanInfoPopup, null, false, true);
				scrollerEntry.gameObject.transform.position = Vector3.zero;
				// SetParent keeps the world transform by default, so the local scale is reset to 1
				// afterwards to undo the effect of the parent's scale.
				scrollerEntry.gameObject.transform.SetParent(scrollerContent);
				scrollerEntry.transform.localScale = new Vector3(1, 1, 1);
			}

			// end timer setup
			ladderData = ladderRewardInfo;
			// The first tick runs immediately, then once every second.
			InvokeRepeating("UpdateTimer", 0, 1.0f);

			//initialise prize displays
			if(ladderRewardInfo.prizes != null)
			{
				for (int i = 0; i < ladderRewardInfo.prizes.Count; i++)
				{
					// Needs at least as many prizeDisplayHandlers as there are prizes.
					prizeDisplayHandlers[i].Initialise(ladderRewardInfo.prizes[i]);
				}
			}
        }
        else
        {
            string headerText = StringUtility.GetLocalizedString("Err_header");
            string bodyText = StringUtility.GetLocalizedString("Err_unableToAcquireClanLeaderboard");
            PopupData popupData = new PopupData();
            popupData.bCancel = false;
            popupData.headerText = headerText;
            popupData.bodyText = bodyText;
            popupData.callback = null;
            if(GlobalAppData.instance != null) {
                GlobalAppData.instance.ShowPopup(popupData);
            }
			Close();
        }
    }

	private void UpdateTimer() {
		// get time remaining compared to current time
		System.DateTime currTime = GlobalAppData.instance.GetCorrectedLocalTime();
		System.TimeSpan span = ladderData.endTime - currTime;
		// convert time remaining to a string
		string timeString = string.Empty;
		// Stops ticking once the end time has passed or once bEnded is set.
		if (span.TotalSeconds < 0 || ladderData.bEnded)
		{
			timeString = StringUtility.GetLocalizedString("ladder_ended");
			CancelInvoke("UpdateTimer");
		}
		else
		{
			timeString = TimeHelper.GetFormattedTimeRemaining(ladderData.endTime);
		}

		timeRemainingTF.text = timeString;			
	}
	
	public void Close() {

        // Called directly because SetActive(false) on an object that is already inactive does not
        // fire OnDisable again.
        OnDisable();

        gameObject.SetActive(false);
    }

    void OnDisable()
    {
        CancelInvoke("UpdateTimer");
    }
}
