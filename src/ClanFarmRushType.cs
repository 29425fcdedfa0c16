/*
 * Clan farm rush options: none, one hour, ten hours, or complete.
 */
using UnityEngine;

public enum ClanFarmRushType
{
	None,
	OneHour,
	TenHours,
	Complete
}
