/*
 * One farm table row per level and type, with upgrade cost and time, production, capacity and clan
 * XP awarded. The raw type code is mapped to ClanFarmType.
 */
using System.Collections.Generic;

public class clanFarmDataMatrix {
	public clanFarmDataMatrix ()
	{
	}
	public int farmLevel{get;set;}
	public int upgCostSC{get;set;}
	public int upgTime{get;set;}
	private string _farmType;
	public string farmType{
		get
		{
			return _farmType;
		}
		set
		{
			_farmType = value;
		}
	}
	public int production{get;set;}
	public int max{get;set;}
	public int clanXPawarded{get;set;}

	public ClanFarmType GetClanFarmType()
	{
		ClanFarmType clanFarmType = ClanFarmType.None;
		// Codes are case-sensitive, and any other value maps to None.
		switch (farmType) {
		case "xp":
			clanFarmType = ClanFarmType.XPFarm;
			break;
		case "sc":
			clanFarmType = ClanFarmType.GoldFarm;
			break;
		case "card":
			clanFarmType = ClanFarmType.ChestFarm;
			break;
		}
		return clanFarmType;
	}

	public static List<clanFarmDataMatrix> GetFarmDataByFarmType(ClanFarmType farmType)
	{
		// Returns null, not an empty list, when the global data is not loaded.
		if (GlobalAppData.instance != null) {
			var farmDataMatrixList = GlobalAppData.instance.clanFarmDataList;
			return farmDataMatrixList.FindAll (x => x.GetClanFarmType () == farmType);
		}
		return null;
	}
}
