/*
 * Fills a mission detail popup from the global mission data for one id: text labels, the enemy
 * commander cards, one card per enemy unit slot, completion icons and the reward. Initialise keeps
 * a callback that OnButtonPress later calls with an empty string on close or with the mission id
 * on confirm. Confirm reads the stored mission data, so Initialise must run first. Tapping a card
 * opens a separate card or commander info popup through ShowCardInfo or ShowCommanderInfo.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MissionInfoPopupHandler : MonoBehaviour {

    private missionData data;
    /// <summary>
    /// May be null, in which case the buttons skip calling it.
    /// </summary>
    private Action<string> callback;
    [SerializeField] private Text missionNameTF,
									missionDescTF,
									enemyNameTF,
									GameModeTF;

    [SerializeField] private CardHandler enemyCommander, enemyCommanderSpecialUnit, enemyCommanderUniqueUnit;
    [SerializeField] private CardHandler[] enemyUnits;
    [SerializeField] private Text rewardNameTF, rewardAmountTF;
    [SerializeField] private Image rewardItemIcon;

    [SerializeField] private Image[] completionIcons;

    [SerializeField] private CardInfoPopupHandler cardInfoPopup;
    [SerializeField] private CommanderInfoPopupHandler commanderInfoPopup;

    // Use this for initialization
    public void Initialise(string id, Action<string> callback) {
        data = GlobalAppData.instance.missionDataDictionary [id];

		this.callback = callback;
        
        missionNameTF.text = StringUtility.GetMissionName(data.uniqueID);
        missionDescTF.text = StringUtility.GetLocalizedString(data.desc);
		enemyNameTF.text = data.enemyName;
		GameModeTF.text = StringUtility.GetLocalizedString(data.gameMode);

        //Initialise card prefabs
        if (!string.IsNullOrEmpty(data.commander))
        {
			CommanderData com = GlobalAppData.instance.commanderDataDictionary [data.commander];
			enemyCommander.Initialise (com, ShowCommanderInfo);

			// The commander's hero unit is always shown at level 1, while the special unit uses
			// the mission's own level.
			enemyCommanderUniqueUnit.InitialiseForOpponent (GlobalAppData.instance.unitsDictionary [com.heroUnitInstanceID], 1, ShowCardInfo, 0);
			enemyCommanderSpecialUnit.InitialiseForOpponent (GlobalAppData.instance.unitsDictionary [data.specialUnit], data.specialUnitLevel, ShowCardInfo, 0);

		} else {
			//Blank! not used in campaign.
			enemyCommanderUniqueUnit.InitialiseBlank(null);
			enemyCommanderSpecialUnit.InitialiseBlank(null);
		}

		// Both strings are colon-separated lists matched by position, so "a:b" with "2:5" shows
		// unit a at level 2 and unit b at level 5.
		string[] unitDataArray = data.unitData.Split (':');
		string[] unitLevelArray = data.unitLevel.Split (':');
		for (int a = 0; a < enemyUnits.Length; a++) {

			//If we need it.
			if (a > unitDataArray.Length - 1) {
				// Slots past the listed units are blanked, so 3 units in 5 slots leaves slots 3
				// and 4 blank.
				enemyUnits [a].InitialiseBlank (null);
                continue;
			}
			
			// Each listed unit needs a whole-number entry at the same position in the level list,
			// or int.Parse throws.
			enemyUnits [a].InitialiseForOpponent (GlobalAppData.instance.unitsDictionary [unitDataArray [a]], int.Parse (unitLevelArray [a]), ShowCardInfo, 0);
		}

		Dictionary<string, int> campaignMissionStats = GlobalAppData.instance.playerProfile.campaignMissionStats;
		// A missing stats dictionary or an id that is not in it both count as zero completions.
		int completions = campaignMissionStats != null && campaignMissionStats.ContainsKey (data.uniqueID) ? campaignMissionStats [data.uniqueID] : 0;

		for (int a = 0; a < completionIcons.Length; a++) {
			// Icon a is shown only when a < completions, so 2 completions light the first two
			// icons.
			completionIcons [a].gameObject.SetActive (a < completions);
		}

		if (string.IsNullOrEmpty (data.reward3)) {
			Debug.LogWarning ("NO REWARD ID FOR MISSION : " + data.uniqueID);
		} else {
			if (string.IsNullOrEmpty (data.reward3)) {
				Debug.LogWarning ("NO REWARD ID FOR MISSION : " + data.uniqueID);
			} else {
				// When the reward id is not in the dictionary, the icon, name and amount keep
				// whatever an earlier call set.
				if (GlobalAppData.instance.rewardDictionary.ContainsKey (data.reward3)) {
					
					rewardData campaignReward = GlobalAppData.instance.rewardDictionary [data.reward3];
					RewardUIConfig rewardInfo = GlobalAppData.instance.getIconAndNameForReward (campaignReward, false);

					string rewardAmount = string.Empty;

					//Show amount 
					if (!campaignReward.type.Equals ("lb") && !campaignReward.type.Equals ("plb")) {
						rewardAmount = "x" + campaignReward.amount.ToString ();
					}

					rewardItemIcon.sprite = rewardInfo.icon;
					rewardNameTF.text = rewardInfo.name;
					rewardAmountTF.text = rewardAmount;
				} else {
					Debug.LogWarning ("REWARD DICTIONARY DOES NOT CONTAIN THE KEY : " + data.reward3);
				}
			}
		}

    }
    
    public void OnButtonPress(string cmd)
    {
        switch (cmd) {
            case "close":

				if (callback != null) {
					callback.Invoke ("");
                }

				// Close hides the popup after the callback runs, while confirm leaves it open and
				// hands control to the callback.
				gameObject.SetActive(false);
                break;
			case "confirm":
				
				if (callback != null) {
					callback.Invoke (data.uniqueID);
				}
				break;
        }
    }

	private void ShowCommanderInfo(string id){
		CommanderData data = GlobalAppData.instance.commanderDataDictionary [id];
		commanderInfoPopup.Initialise (data, null, false);
	}
    private void ShowCardInfo(unitData data, int level)
    {
		cardInfoPopup.InitialiseForOpponent (data, level, 0);
	}
}
