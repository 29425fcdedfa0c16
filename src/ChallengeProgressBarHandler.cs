using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds one block per win in the challenge and marks the blocks already won.
/// </summary>
public class ChallengeProgressBarHandler : MonoBehaviour
{
	// unity set
	[SerializeField] private HorizontalLayoutGroup progressBarRoot;
	[SerializeField] private ChallengeProgressBlockHandler progressBarBlockPrefab;
	[SerializeField] private Text missionProgressTF;

	/// <summary>
	/// Initialise the specified totalMissions, currentMission, rewardedMission, rewardConf and rewardAmount.
	/// </summary>
	/// <param name="totalMissions">Total missions in the challenge.</param>
	/// <param name="currentMission">Wins that the player currently has in the challenge</param>
	/// <param name="rewardedMission">Wins value where the player got a reward</param>
	/// <param name="rewardConf">Reward configuration (icon)</param>
	/// <param name="rewardAmount">Reward amount.</param>
	public void Initialise(int totalMissions, int currentMission, int rewardedMission = 0, RewardUIConfig rewardConf = null, int rewardAmount = 0)
	{
		// destroy previous missions
		if (progressBarRoot != null)
		{
			int childCount = progressBarRoot.gameObject.transform.childCount;
			if (childCount > 0)
			{
				// destroy all the children objects to make space for the new items
				for (int i = childCount - 1; i >= 0; i--)
				{
					Destroy(progressBarRoot.gameObject.transform.GetChild(i).gameObject);
				}
			}

			// create missions (per victory)
			for (int i = 0; i < totalMissions; i++)
			{
				var missionIndividualObj = Instantiate(progressBarBlockPrefab);
				missionIndividualObj.gameObject.transform.SetParent(progressBarRoot.gameObject.transform, false);

				// set Up individual mission (will show locked or cleared)
				if (rewardConf != null && rewardedMission - 1 == i)
				{
					// A block is active when its index is below the current win count. For
					// example, 2 wins light blocks 0 and 1.
					missionIndividualObj.Initialise((i < currentMission), totalMissions, rewardConf, rewardAmount);
				}
				else
				{
					missionIndividualObj.Initialise((i < currentMission), totalMissions);
				}
			}
		}

		missionProgressTF.text = currentMission.ToString() + " / " + totalMissions.ToString(); 
	}

}
