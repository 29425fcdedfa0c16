/*
 * Lists the conditions under which a texture is moved.
 */
using UnityEngine;

public enum MoveTextureCondition
{
	Always,
	IsOnAnyPlayerSide,
	OnEntityMove
}
