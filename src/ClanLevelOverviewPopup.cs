/*
 * The first time the popup is enabled, it fills a scroll view with one entry per clan level config
 * row. When the global clan level maximum is positive, that maximum caps the number of rows.
 */
using UnityEngine;
using System;

public class ClanLevelOverviewPopup : MonoBehaviour
{
	[SerializeField] ClanLevelScrollingListEntryHandler clanLevelScrollingListEntryPrefab;

	[SerializeField] Transform clanLevelOverview;
	/// <summary>
	/// Set after the first build, so enabling the popup again adds no duplicate entries.
	/// </summary>
	bool setupDone;

	void OnEnable()
	{
		if (!setupDone) {
			
			int arraySize = 0;
			if (GlobalAppData.instance.globalVariableDictionary.getClanLevelMaximum () > 0) {
				// For example, 20 config rows and a maximum of 15 show 15 entries.
				arraySize = Mathf.Min (GlobalAppData.instance.clanLevelConfigData.Count, GlobalAppData.instance.globalVariableDictionary.getClanLevelMaximum ());
			} else {
				arraySize = GlobalAppData.instance.clanLevelConfigData.Count;
			}
			for (int i = 0; i < arraySize; i++) {
				ClanLevelScrollingListEntryHandler clanLevelListEntryHandler = Instantiate (clanLevelScrollingListEntryPrefab, clanLevelOverview, false);
				clanLevelListEntryHandler.Initialise (GlobalAppData.instance.clanLevelConfigData [i]);
			}
			setupDone = true;
		}
	}
}
