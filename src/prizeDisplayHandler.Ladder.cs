/*
 * Fills one ladder prize row with icon, amount, position range, reward name and a second reward
 * amount. The icon, name and second-amount fields are optional.
 */
using UnityEngine;
using UnityEngine.UI;

public class prizeDisplayHandler : MonoBehaviour 
{
	[SerializeField]
	private Image icon;

	[SerializeField]
	private Text amountTF;

	[SerializeField]
	private Text positionTF;

	[SerializeField]
	private Text rewardNameTF;

	[SerializeField]
	private Text secondRewardAmountTF;

	public void Initialise(LadderPrizeInfo info)
	{
		if(icon != null)
		{
			icon.sprite = info.rewardConfig.icon;
		}

		// An amount of 1 or less shows nothing.
		if(info.amount > 1)
		{
			amountTF.text = "x" + info.amount.ToString();
		}
		else
		{
			amountTF.text = string.Empty;
		}
		// Positions are zero-based and shown one-based. For example, maxPos 0 and minPos 2 show "1
		// - 3", while equal values show a single number.
		positionTF.text = info.maxPos == info.minPos ? (info.maxPos + 1).ToString() : (info.maxPos + 1).ToString() + " - " + (info.minPos + 1).ToString();

		if (rewardNameTF != null)
		{
			rewardNameTF.text = info.rewardConfig.name;
		}

		// A zero second reward leaves the text as it already was.
		if(secondRewardAmountTF != null && info.secondRewardAmount != 0)
		{
			secondRewardAmountTF.text = "x" + info.secondRewardAmount.ToString();
		}
	}
}
