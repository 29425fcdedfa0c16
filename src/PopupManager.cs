/*
 * Keeps a list of popup data and shows entries through one message popup behind an overlay.
 * AddPopup appends an entry and tries to show the first one. The close callback hides the popup
 * and tries again, so the overlay is switched off once the list is empty.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopupManager : MonoBehaviour
{
	[SerializeField]
	private GameObject overlay;
	[SerializeField]
	private PopupMessageHandler messagePopup;
	[SerializeField]
	private ClanCityLevelUpPopupHandler clanCityLevelUpPopupHandler;
	[SerializeField]
	private ClanLevelOverviewPopup clanLevelOverviewPopup;

	private List<PopupData> displayList = new List<PopupData>();

	public void AddPopup(PopupData data)
	{
		displayList.Add(data);
		AttemptToShowPopup();
	}

	private void AttemptToShowPopup()
	{
		if(displayList.Count > 0)
		{
			PopupData data = displayList[0];
			// The entry is removed before it is displayed, so closing it moves on to the next one
			// instead of showing it again.
			displayList.RemoveAt(0);

			overlay.SetActive(true);

			// This method is passed as the close callback, which is what continues the queue.
			messagePopup.Initialise(data, PopupCloseCallback);
			messagePopup.gameObject.SetActive(true);
		}
		else
		{
			overlay.SetActive(false);
		}
	}

	public void PopupCloseCallback()
	{
		messagePopup.gameObject.SetActive(false);
		AttemptToShowPopup();
	}

	public void showClanCityLevelUpPopup()
	{
		if(clanCityLevelUpPopupHandler)
		{
			clanCityLevelUpPopupHandler.gameObject.SetActive(true);
		}
	}

	public void showClanLevelOverviewPopup()
	{
		if(clanLevelOverviewPopup)
		{
			clanLevelOverviewPopup.gameObject.SetActive(true);
		}
	}
}
