/*
 * Card overlays: none, a DimensionalMirror, or an EmptyDimensionalMirror.
 */
using UnityEngine;

public enum CardOverlayType
{
	None,
	DimensionalMirror,
	EmptyDimensionalMirror
}
