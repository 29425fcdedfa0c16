/*
 * Maps a value linearly from one range to another, so 5 in 0..10 becomes 50 in 0..100, with no
 * clamping.
 */
using UnityEngine;

public static class FloatExtensions {
	public static float Remap(this float value, float from1, float to1, float from2, float to2) {
	    return (value - from1) / (to1 - from1) * (to2 - from2) + from2;
	}
}
