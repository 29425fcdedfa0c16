/*
 * Serializable record of one owned card, with its ID, level, owned count and chosen skin index.
 */
using System;

[Serializable]
public class CardCollectionInfo : IItemInfo
{
	public CardCollectionInfo ()
	{
	}

	public string uniqueID{ get; set; }

	public int level{ get; set; }

	public int owned{ get; set; }

	public int skinIndex{ get; set; }

	/// <summary>
	/// The factory leaves skinIndex at its default of 0.
	/// </summary>
	public static CardCollectionInfo CreateWithValues(string id, int level, int amount)
	{
		return new CardCollectionInfo (){ uniqueID = id, level = level, owned = amount };
	}

	public void SetNewSkinIndex(int newIndex)
	{
		skinIndex = newIndex;
	}
}
