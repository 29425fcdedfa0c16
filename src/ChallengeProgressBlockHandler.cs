using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One block of the progress bar, which may carry a reward icon and an amount.
/// </summary>
public class ChallengeProgressBlockHandler : MonoBehaviour
{
	//unity setup
	[SerializeField] private GameObject activeImage;
	[SerializeField] private GameObject inactiveImage;
	[SerializeField] private GameObject glowHighlight;
	[SerializeField] private Image barOnIcon;
	[SerializeField] private Image barOffIcon;
	[SerializeField] private Text rewardAmountTF;

	/// <summary>
	/// Initialise the specified bActive, amount, reward and rewardAmount.
	/// </summary>
	/// <param name="bActive">If set to <c>true</c> means this element should be active, if set to <c>false</c> means this element should be inactive.</param>
	/// <param name="amount">Total number of victories.</param>
	/// <param name="reward">Reward configuration.</param>
	/// <param name="rewardAmount">Amount rewarded.</param>
	public void Initialise(bool bActive, int amount, RewardUIConfig reward = null, int rewardAmount = 0)
	{
		// Activate and deactivate the active glow image
		activeImage.SetActive(bActive);
		inactiveImage.SetActive(!bActive);

		// This divides the highlight's current x scale, so calling Initialise again on the same
		// block shrinks it again. An amount of 0 gives an infinite scale.
		rescaleHighlightDependingOnGameAmount(amount);

		// Get the reward colored up
		if (reward != null)
		{
			// Reward blocks are drawn 20% larger so they stand out in the row.
			gameObject.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);

			barOffIcon.sprite = barOnIcon.sprite = reward.icon;
			// The amount text is left empty when the amount is 0 or less.
			rewardAmountTF.text = rewardAmount > 0 ? "x" + rewardAmount : string.Empty;

			if (bActive)
			{
				barOnIcon.color = Color.white;
			}
		}
	}

	/// <summary>
	/// Rescales the highlight depending on game amount.
	/// </summary>
	/// <param name="amount">Total issue amount.</param>
	private void rescaleHighlightDependingOnGameAmount(int amount)
	{
		Vector3 resizeHighlightTo = glowHighlight.transform.localScale;
		resizeHighlightTo.x /= amount;
		glowHighlight.transform.localScale = resizeHighlightTo;
	}
}
