/*
 * Converts between Unity 2D and 3D vectors and TrueSync's fixed-point TSVector. Going to 3D sets z
 * to zero, and going to 2D drops z.
 */
using UnityEngine;
using TrueSync;

public static class TransformExtensions {
	public static Vector2 ToVector2(this Vector3 vector){
		return new Vector2 (vector.x, vector.y);
	}

	public static Vector3 ToVector3(this Vector2 vector){
		return new Vector3 (vector.x, vector.y, 0f);
	}

	public static TSVector ToTSVector3(this Vector2 vector){
		return new TSVector((FP)vector.x, (FP)vector.y, (FP)0);
	}
}
