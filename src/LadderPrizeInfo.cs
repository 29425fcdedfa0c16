/// <summary>
/// Holds one prize band: a minPos to maxPos position range, the item ID, two reward amounts and the
/// reward display config.
/// </summary>
public class LadderPrizeInfo
{
	public int maxPos;

	public int minPos;

	public string itemID;

	public RewardUIConfig rewardConfig;

	public int amount;

	public int secondRewardAmount;
}
