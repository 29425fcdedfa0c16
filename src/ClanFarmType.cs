/*
 * Clan farm kinds; Locked is zero, the default, and Max follows the farm types.
 */
using UnityEngine;

public enum ClanFarmType
{
	Locked,
	None,
	XPFarm,
	GoldFarm,
	ChestFarm,
	Max
}
