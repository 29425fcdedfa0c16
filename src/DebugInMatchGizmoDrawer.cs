using UnityEngine;

/// <summary>
/// Keeps only the latest requested gizmo. Each ShowGizmo call replaces the last one.
/// </summary>
public class DebugInMatchGizmoDrawer : MonoBehaviour
{
    public static DebugInMatchGizmoDrawer Instance;

    private GizmoConfig CurrentGizmoConfig;

    /// <summary>
    /// The last instance to wake becomes Instance, and Instance is never cleared when it is
    /// destroyed.
    /// </summary>
    private void Awake()
    {
        Instance = this;
    }

	//Shows a line given by a world position, a length, a world vector and a color
	public void ShowLineGizmo(Vector3 worldPos, float length, Vector3 dir, Color color)
    {
        ShowGizmo(GizmoType.Line, worldPos, length, dir, color);
    }

	//Shows a line given by a world position, a length and a world vector
	public void ShowLineGizmo(Vector3 worldPos, float length, Vector3 dir)
    {
        ShowGizmo(GizmoType.Line, worldPos, length, dir, Color.yellow);
    }

	//Shows a sphere given by a world position, a radius and a color
	public void ShowSphereGizmo(Vector3 worldPos, float radius, Color color)
    {
        ShowGizmo(GizmoType.Sphere, worldPos, radius, Vector3.zero, color);
    }

	//Shows a sphere given by a world position, a radius
	public void ShowSphereGizmo(Vector3 worldPos, float radius)
    {
        ShowGizmo(GizmoType.Sphere, worldPos, radius, Vector3.zero, Color.yellow);
    }

	//Shows a gizmo for debug of a given type, position, a size, a direction and a color. Used to avoid code duplicate
    public void ShowGizmo(GizmoType type, Vector3 posInWorldSpace, float elementSize, Vector3 lineDirection, Color color)
    {
        CurrentGizmoConfig = new GizmoConfig()
        {
            Type = type,
            WorldPos = posInWorldSpace,
            SphereRadius = elementSize,
            LineLength = elementSize,
            LineDirection = lineDirection,
            Color = color
        };
    }

    public class GizmoConfig
    {
        public GizmoType Type;
        public Vector3 WorldPos;

        public float SphereRadius;

        public float LineLength;
        public Vector3 LineDirection;

        public Color Color;
    }

    public enum GizmoType
    {
        Line,
        Sphere
    }

    /// <summary>
    /// Draws only in the Editor while this object is selected. Nothing is drawn before the first
    /// ShowGizmo call.
    /// </summary>
    void OnDrawGizmosSelected()
    {
        if(CurrentGizmoConfig == null)
        {
            return;
        }
        Gizmos.color = CurrentGizmoConfig.Color;

        switch (CurrentGizmoConfig.Type)
        {
            case GizmoType.Line:
                // LineDirection is scaled by the length without normalising, so a non-unit
                // direction changes how long the line is drawn.
                Gizmos.DrawLine(CurrentGizmoConfig.WorldPos, CurrentGizmoConfig.WorldPos + (CurrentGizmoConfig.LineDirection * CurrentGizmoConfig.LineLength));
                break;
            case GizmoType.Sphere:
                Gizmos.DrawSphere(CurrentGizmoConfig.WorldPos, CurrentGizmoConfig.SphereRadius);
                break;
            default:
                break;

        }
    }
}
