/*
 * Static vector math: signed angles in degrees between vectors, and projection of one vector onto
 * another's direction.
 */
using UnityEngine;

namespace Warzone.Helper{
	public class VectorHelper{
		public VectorHelper (){}

		public static float SignedAngleBetween(Vector3 from, Vector3 to){
			float angle = Vector3.Angle (from, to);

			Vector3 cross = Vector3.Cross (from, to).normalized;

			// The sign is the negated z of the cross product, so from (1,0,0) to (0,1,0) gives
			// -90. Opposite vectors have a zero cross product and return +180.
			float sign = angle != 0f && cross.z == 0 ? 1f:-cross.z;

			return angle * sign;
		}

		/// <summary>
		/// The Vector2 arguments convert to Vector3 with z set to 0 for the cross product.
		/// </summary>
		public static float Vec2SignedAngleBetween(Vector2 from, Vector2 to){
			float angle = Vector2.Angle (from, to);

			Vector3 cross = Vector3.Cross (from, to).normalized;

			float sign = angle != 0f &&cross.z == 0 ? 1f:-cross.z;

			return angle * sign;
		}

		public static Vector3 ProjectOnto(Vector3 toProject, Vector3 projectedOnto){
			// The cosine turns negative past 90°, so the result then points against projectedOnto.
			float projectedLength = toProject.magnitude * Mathf.Cos(Vector3.Angle(toProject, projectedOnto) * Mathf.Deg2Rad);

			return projectedLength * projectedOnto.normalized;
		}


	}
}
