/*
 * Holds one named ladder's data as public fields: its standings, prize bands, end time and whether
 * it has ended.
 */
using System;
using System.Collections.Generic;

public class LadderInfo
{
	public string name;

	public List<LadderEntry> leaderboard;

	public List<LadderPrizeInfo> prizes;

	public DateTime endTime;

	public bool bEnded;
}
