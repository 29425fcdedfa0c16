/*
 * Tracks a clan building's level and the time string at which its upgrade ends. It turns that time
 * into seconds left against the corrected local clock, and it reads the total upgrade time from
 * the farm matrix row for the next level.
 */
using UnityEngine;
using System;

public class ClanBuildingData{
	public ClanBuildingData()
	{
	}

	public int level{get;set;}
	public string upgradeTimer{get;set;}

	public string GetRemainingUpgradeTimeString()
	{
		DateTime searchTime = DateTime.Parse(upgradeTimer);
		return TimeHelper.GetRemainingTimeString (searchTime);
	}

	public int GetRemainingUpgradeTime()
	{
		if (string.IsNullOrEmpty (upgradeTimer) || GlobalAppData.instance == null)
			return 0;
		
		DateTime searchTime = DateTime.Parse(upgradeTimer);
		DateTime localTime = GlobalAppData.instance.GetCorrectedLocalTime ();
		TimeSpan timeDifference = searchTime.Subtract(localTime);
		// A past end time gives a negative span, which is clamped to 0, so IsUpgrading turns false
		// once the timer passes.
		return (int)Math.Max(0, timeDifference.TotalSeconds);
	}

	public bool IsUpgrading()
	{
		if(GetRemainingUpgradeTime() > 0)
			return true;
		return false;
	}

	public int GetTotalUpgradeTimeInSeconds()
	{
		var farmDataMatrixList = GlobalAppData.instance.clanFarmDataList;
		if (farmDataMatrixList != null) {
			clanFarmDataMatrix dataMatrix = farmDataMatrixList.Find (x => x.farmLevel == level + 1);
			if (dataMatrix != null)
			{
				// upgTime is stored in hours, so a value of 2 becomes 7200 seconds.
				return (dataMatrix.upgTime * 3600);
			}
		}
		return 0;
	}
}
