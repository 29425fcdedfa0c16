/// <summary>
/// Holds lucky box item data as an IItemInfo: the sc and hc values, its cards, name, ID, slot type,
/// newCommander and a settable bonusRate.
/// </summary>
public class luckyBoxInfo : IItemInfo
{
	public int sc;

	public int hc;

	public luckyBoxCardInfo[] cards;

	public string luckyBoxName;

	public string luckyBoxID;

	public LuckyBox.SlotType slotType;

	public string newCommander;

	public float bonusRate { get; set; }
}
