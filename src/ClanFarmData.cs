/*
 * A clan farm plot that adds a type, a type-change flag and a harvest timer to building data.
 * Production figures come from the matrix row for the farm's current level and type. The harvest
 * timer marks when the farm will be full, and the current amount and progress come from
 * subtracting the remaining hours from the time a full fill takes.
 */
using System;
using UnityEngine;

public class ClanFarmData : ClanBuildingData {
	public string farmID{get;set;}
	public ClanFarmType farmType{ get; set; }
	public int unlockLevel{get;set;}
	public bool isChangingType{ get; set; }
	public string myHarvestTimer{get;set;}

	public string GetLocalisedFarmName()
	{
		return StringUtility.GetLocalizedString (farmType.ToString());
	}

	public bool IsChangingType()
	{
		return isChangingType;
	}

	public int GetUpgradeCost()
	{
		var farmDataMatrixList = GlobalAppData.instance.clanFarmDataList;
		if (farmDataMatrixList != null) {
			// Looks up the next level's row by level alone, taking the first match of any farm
			// type.
			clanFarmDataMatrix dataMatrix = farmDataMatrixList.Find (x => x.farmLevel == level + 1);
			if (dataMatrix != null)
			{
				return dataMatrix.upgCostSC;
			}
		}
		return 0;
	}

	int GetRemainingHarvestTime()
	{
		if(string.IsNullOrEmpty(myHarvestTimer))
			return 0;
		DateTime searchTime = DateTime.Parse(myHarvestTimer);
		DateTime localTime = GlobalAppData.instance.GetCorrectedLocalTime ();
		TimeSpan timeDifference = searchTime.Subtract(localTime);
		return (int)Math.Max(0, timeDifference.TotalSeconds);
	}

	clanFarmDataMatrix GetFarmDataMatrix()
	{
		if (GlobalAppData.instance == null || GlobalAppData.instance.clanFarmDataList == null)
			return null;

		var farmDataMatrixList = GlobalAppData.instance.clanFarmDataList;
		// Both level and farm type must match here, unlike in the upgrade lookups.
		return farmDataMatrixList.Find (x => x.farmLevel == level && x.GetClanFarmType () == farmType);
	}

	public int GetTotalAmount()
	{
		clanFarmDataMatrix dataMatrix = GetFarmDataMatrix ();
		if (dataMatrix != null) {
			return dataMatrix.max;
		}
		return 0;
	}

	public int GetCurrentAmount()
	{
		if(string.IsNullOrEmpty(myHarvestTimer))
			return 0;
		
		clanFarmDataMatrix dataMatrix = GetFarmDataMatrix ();
		if (dataMatrix != null) {
			// With max 100 and production 20 per hour, a full fill takes 5 hours. With 2 hours
			// left, 3 hours have run, so 60 units are ready.
			float collectingTimeInHours = (float)dataMatrix.max / (float)dataMatrix.production;
			float remainingTimeInHours = (float)GetRemainingHarvestTime () / 3600f;
			float usedTimeAsPercentage = collectingTimeInHours - remainingTimeInHours;
			float usedProductionTimeAsDigit = usedTimeAsPercentage * dataMatrix.production;
			int amount = (int)Math.Floor (usedProductionTimeAsDigit);
			return amount;
		}
		return 0;
	}

	public float GetProductionPercentage()
	{
		if(string.IsNullOrEmpty(myHarvestTimer))
			return 0;

		clanFarmDataMatrix dataMatrix = GetFarmDataMatrix ();
		if (dataMatrix != null) {
			float collectingTimeInHours = (float)dataMatrix.max / (float)dataMatrix.production;
			float remainingTimeInHours = (float)GetRemainingHarvestTime () / 3600f;
			float usedTimeAsPercentage = collectingTimeInHours - remainingTimeInHours;
			float usedProductionTimeAsDigit = usedTimeAsPercentage * dataMatrix.production;
			int integerProduction = (int)Math.Floor (usedProductionTimeAsDigit);
			// Keeps only the fractional part of the units produced, so 60.4 gives 0.4 as progress
			// toward the next unit.
			float amount = usedProductionTimeAsDigit - integerProduction;
			return amount;
		}
		return 0;
	}
}
