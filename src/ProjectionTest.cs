/*
 * Debug drawing: rotates Vec1 by angle degrees about Z and draws both vectors in yellow. In blue
 * it draws from Vec1 to the point on the rotated direction whose projection onto Vec1 is Vec1.
 */
using UnityEngine;

public class ProjectionTest : MonoBehaviour
{
    public Vector2 Vec1;
    public float factor;

    public float angle;
    public float dotAngle;

    // Update is called once per frame
    void Update ()
	{
		Quaternion rot = Quaternion.AngleAxis(angle, new Vector3(0, 0, 1));
        Vector2 vecRot = rot * Vec1;
        // a equals |Vec1| divided by the cosine of angle, so angle 60 with |Vec1| 1 gives 2.
        var a = Vec1.magnitude * Vec1.magnitude/(Vector3.Dot(vecRot.normalized, Vec1));
        Vector2 vec2 = a * vecRot.normalized;

        Debug.DrawLine(Vector3.zero, Vec1, Color.yellow);
        Debug.DrawLine(Vector3.zero, vecRot, Color.yellow);

        Debug.DrawLine(vec2, Vec1, Color.blue);

    }
}
