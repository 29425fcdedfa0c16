using UnityEngine;
using UnityEngine.UI;

public class PrizeDisplayHandler : MonoBehaviour
{
	[SerializeField] private Image iconHolder;
	[SerializeField] private Text rewardNameTF;
	[SerializeField] private Text winsNeededTF;

	/// <summary>
	/// Populate the element
	/// </summary>
	/// <param name="rewardID">Reward ID</param> 
	/// <param name="winsNeeded">number of wins needed for this reward</param> 
	public void Initialise(string rewardID, int winsNeeded)
	{
		// rewardID must be a key in the reward dictionary, or the lookup throws.
		RewardUIConfig reward = GlobalAppData.instance.getIconAndNameForReward(GlobalAppData.instance.rewardDictionary[rewardID]);
		iconHolder.sprite = reward.icon;
		rewardNameTF.text = reward.name;
		winsNeededTF.text = winsNeeded.ToString() + " x Wins Needed";
	}
}
