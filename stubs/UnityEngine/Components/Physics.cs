// Stand-in for the game engine's 3D physics (outside library): a collider is a box the size of its object's
// scale around its position (a unit box, as the engine's default box collider); ray casts and overlaps are
// computed from those boxes. src only names the base Collider, so rotation is left out.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;

        internal Bounds Box()
        {
            Vector3 s = transform.lossyScale;
            return new Bounds(transform.position, new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
        }
    }

    /// <summary>
    /// The engine's hit also carries distance, normal, rigidbody and more. Here only collider,
    /// point and transform can be read, and the distance is kept for sorting only.
    /// </summary>
    public struct RaycastHit
    {
        private Collider m_Collider;
        private Vector3 m_Point;
        internal float m_Distance;

        internal RaycastHit(Collider collider, Vector3 point, float distance)
        {
            m_Collider = collider;
            m_Point = point;
            m_Distance = distance;
        }

        public Collider collider
        {
            get { return m_Collider; }
        }

        public Vector3 point
        {
            get { return m_Point; }
        }

        /// <summary>
        /// The engine gives the Transform of the hit collider's attached Rigidbody when there is
        /// one. Here it is the collider's own Transform, or null when no collider was hit.
        /// </summary>
        public Transform transform
        {
            get { return m_Collider != null ? m_Collider.transform : null; }
        }
    }

    public static class Physics
    {
        // The engine's default query mask: every layer but "Ignore Raycast".
        private const int DefaultRaycastLayers = ~(1 << 2);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit[] hits = Cast(ray.origin, ray.direction, maxDistance, layerMask);
            hitInfo = hits.Length > 0 ? hits[0] : default(RaycastHit);
            return hits.Length > 0;
        }

        /// <summary>
        /// Hits come back nearest first here, because Cast sorts them. The engine leaves the order
        /// of RaycastAll's results undefined.
        /// </summary>
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity)
        {
            return Cast(origin, direction.normalized, maxDistance, DefaultRaycastLayers);
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius)
        {
            List<Collider> found = new List<Collider>();
            foreach (Collider c in Live(DefaultRaycastLayers))
            {
                if ((c.Box().ClosestPoint(position) - position).sqrMagnitude <= radius * radius)
                {
                    found.Add(c);
                }
            }
            return found.ToArray();
        }

        private static List<Collider> Live(int layerMask)
        {
            List<Collider> live = new List<Collider>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0)
                {
                    live.Add(c);
                }
            }
            return live;
        }

        // Slab test against each box; as in the engine, a ray that starts inside a collider does not hit it.
        private static RaycastHit[] Cast(Vector3 origin, Vector3 dir, float maxDistance, int layerMask)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Collider c in Live(layerMask))
            {
                Bounds b = c.Box();
                float enter = float.NegativeInfinity;
                float exit = float.PositiveInfinity;
                for (int axis = 0; axis < 3; axis++)
                {
                    float o = Axis(origin, axis);
                    float d = Axis(dir, axis);
                    float lo = Axis(b.center, axis) - Axis(b.size, axis) * 0.5f;
                    float hi = lo + Axis(b.size, axis);
                    if (d == 0f)
                    {
                        if (o < lo || o > hi)
                        {
                            exit = float.NegativeInfinity;
                        }
                        continue;
                    }
                    float t1 = (lo - o) / d;
                    float t2 = (hi - o) / d;
                    enter = Math.Max(enter, Math.Min(t1, t2));
                    exit = Math.Min(exit, Math.Max(t1, t2));
                }
                if (enter >= 0f && enter <= exit && enter <= maxDistance)
                {
                    hits.Add(new RaycastHit(c, origin + dir * enter, enter));
                }
            }
            hits.Sort((a, b) => a.m_Distance.CompareTo(b.m_Distance));
            return hits.ToArray();
        }

        private static float Axis(Vector3 v, int axis)
        {
            return axis == 0 ? v.x : axis == 1 ? v.y : v.z;
        }
    }
}
