/*
 * Each time the popup is enabled, it fills in the player's level, hero unit level and chests per
 * day from the current level info, and shows the clan-unlock message only at the clan unlock
 * level.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Warzone.Helper;

public class PlayerLevelUpPopupHandler : MonoBehaviour 
{
	[SerializeField]
	private Text levelTF;
	[SerializeField]
	private Text heroUnitLevelTF;
	[SerializeField]
	private Text lootChestsPerDayTF;
	[SerializeField]
	private Text messageTF;

	void OnEnable()
	{
		playerLevelConfig currentPlayer = GlobalAppData.instance.GetPlayerLevelInfo();
		levelTF.text = currentPlayer.playerLevel.ToString();
		heroUnitLevelTF.text = currentPlayer.herounitLevel.ToString();
		lootChestsPerDayTF.text = currentPlayer.chestsPerDay.ToString();

		if(currentPlayer.playerLevel == GlobalAppData.instance.globalVariableDictionary.clanUnlockLevelRequirement())
		{
			messageTF.text = StringUtility.GetLocalizedString("levelUp_clanUnlocked");
		}
		else
		{
			// Cleared so that a message from an earlier showing does not stay visible.
			messageTF.text = string.Empty;
		}
	}
}
