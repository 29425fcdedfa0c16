/*
 * Building kinds; None is -1, so zero maps to clanShop.
 */
using UnityEngine;

public enum BuildingType
{
	None = -1,
	clanShop = 0
}
