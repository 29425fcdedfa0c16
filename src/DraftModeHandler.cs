/*
 * Lets the player mark one game mode of the current arena as banned. The choice is stored in
 * PlayerPrefs under bannedMap as index plus one, so 0 means none. Start shows one ban option per
 * mode in the arena's colon-separated GameModes and restores the saved check mark; SelectMap
 * toggles the choice and refreshes the label.
 */
using UnityEngine;
using UnityEngine.UI;

public class DraftModeHandler : MonoBehaviour {

	[SerializeField] private GameObject[] checkImages;
	[SerializeField] private GameObject[] banOptions;
	[SerializeField] private Text bannedMapTF;
	[SerializeField] private Text[] mapNames;

	private int currentlySelectedMap;

	public void SelectMap(int mapNumber){

		Debug.Log("currentlySelectedMap: " + currentlySelectedMap);
		Debug.Log("now selecting: " + mapNumber);

		// Picking the map that is already selected clears the ban; for example, selecting 2 twice
		// stores 3 and then 0.
		if(mapNumber == currentlySelectedMap){
			checkImages[mapNumber].gameObject.SetActive(false);
			currentlySelectedMap = -1;
			PlayerPrefs.SetInt("bannedMap",0);
		}
		else{
			if(currentlySelectedMap >= 0)
			{
				checkImages[currentlySelectedMap].gameObject.SetActive(false);
			}
			checkImages[mapNumber].gameObject.SetActive(true);
			currentlySelectedMap = mapNumber;
			PlayerPrefs.SetInt("bannedMap",mapNumber+1);
		}
		refreshBannedMapTF();
	}

	private void refreshBannedMapTF(){

		string bannedMap = StringUtility.GetLocalizedString("none");

		// A stored 0, or a missing key that defaults to 0, becomes -1 and leaves the label showing
		// the localized "none".
		int bannedMapNo = PlayerPrefs.GetInt("bannedMap")-1;

		string[] gameModes = GlobalAppData.instance.arenaDataDictionary[GlobalAppData.instance.playerProfile.arenaLevel].GameModes.Split(":"[0]);

		if(bannedMapNo>=0){
			bannedMap = StringUtility.GetLocalizedString(gameModes[bannedMapNo]);
		}

		bannedMapTF.text = StringUtility.GetLocalizedString("banGameMode")+": "+bannedMap;

	}

	void Start(){
		string[] gameModes = GlobalAppData.instance.arenaDataDictionary[GlobalAppData.instance.playerProfile.arenaLevel].GameModes.Split(":"[0]);

		for(int i = 0;i<banOptions.Length;i++){
			banOptions[i].SetActive(false);
		}

		// Needs banOptions and mapNames to have at least as many entries as the arena has game
		// modes.
		for(int i = 0;i<gameModes.Length;i++){
			banOptions[i].SetActive(true);
			mapNames[i].text = StringUtility.GetLocalizedString(gameModes[i]);
		}

		currentlySelectedMap = PlayerPrefs.GetInt("bannedMap")-1;

		if(currentlySelectedMap>=0){
			checkImages[currentlySelectedMap].gameObject.SetActive(true);
		}
		
		Debug.Log("currentlySelectedMap: "+currentlySelectedMap);
	}
}
