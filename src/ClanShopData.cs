/// <summary>
/// Clan shop building that reuses the inherited level and upgrade timer logic unchanged.
/// </summary>
public class ClanShopData : ClanBuildingData{
	public ClanShopData(){}
}
