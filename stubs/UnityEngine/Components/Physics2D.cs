// Stand-in for the game engine's 2D physics (outside library): colliders take their shapes from their
// transforms; each frame the overlapping pairs get OnTriggerEnter2D/OnTriggerExit2D and bodies move by the
// forces put on them; casts and overlaps are computed from the same shapes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// The engine's offset property is missing, so every shape here is centred on its transform's
    /// position.
    /// </summary>
    public class Collider2D : Behaviour
    {
        protected Collider2D()
        {
            Physics2D.Hook(this);
        }

        /// <summary>Not set by src: art marks its trigger areas, so a host or test sets it as the editor would.</summary>
        public bool isTrigger { get; set; }

        public Bounds bounds
        {
            get { return Shape().Bounds(transform.position.z); }
        }

        // A bare collider is a point at its position.
        internal virtual Shape2D Shape()
        {
            return new Shape2D(transform.position, Vector2.zero, 0f, 0f);
        }

        internal Vector2 Scale()
        {
            Vector3 s = transform.lossyScale;
            return new Vector2(Math.Abs(s.x), Math.Abs(s.y));
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        internal override Shape2D Shape()
        {
            Vector2 s = Scale();
            return new Shape2D(transform.position, Vector2.zero, 0f, radius * Math.Max(s.x, s.y));
        }
    }

    // Not named by src: the box shape that art gives drop zones and level areas, for the host to build them with.
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1f, 1f);

        internal override Shape2D Shape()
        {
            Vector2 s = Scale();
            return new Shape2D(transform.position, new Vector2(size.x * s.x, size.y * s.y), transform.eulerAngles.z, 0f);
        }
    }

    public enum RigidbodyConstraints2D
    {
        None = 0,
        FreezeRotation = 4,
        FreezeAll = 7
    }

    public class Rigidbody2D : Component
    {
        private Vector2 m_Velocity;

        public Rigidbody2D()
        {
            Physics2D.Hook(this);
        }

        public float mass { get; set; } = 1f;

        public float drag { get; set; }

        public RigidbodyConstraints2D constraints { get; set; }

        // A force acts over the current frame's step (gravity is left out: the game's world is seen from above).
        public void AddForce(Vector2 force)
        {
            // The engine applies a force at its next physics step over the fixed timestep. Here
            // the velocity changes at once, scaled by whatever Time.deltaTime is when AddForce is
            // called.
            m_Velocity += force * (Time.deltaTime / Math.Max(mass, 0.0001f));
        }

        internal void Move(float dt)
        {
            int c = (int)constraints;
            m_Velocity = new Vector2((c & 1) != 0 ? 0f : m_Velocity.x, (c & 2) != 0 ? 0f : m_Velocity.y);
            if (m_Velocity == Vector2.zero || dt <= 0f)
            {
                return;
            }
            Vector3 p = transform.position;
            transform.position = new Vector3(p.x + m_Velocity.x * dt, p.y + m_Velocity.y * dt, p.z);
            m_Velocity = m_Velocity * (1f / (1f + drag * dt));
        }
    }

    /// <summary>
    /// The engine's hit also carries distance, normal, fraction and a conversion to bool. Here only
    /// collider and point are public.
    /// </summary>
    public struct RaycastHit2D
    {
        private Collider2D m_Collider;
        private Vector2 m_Point;
        internal float m_Distance;

        internal RaycastHit2D(Collider2D collider, Vector2 point, float distance)
        {
            m_Collider = collider;
            m_Point = point;
            m_Distance = distance;
        }

        public Collider2D collider
        {
            get { return m_Collider; }
        }

        public Vector2 point
        {
            get { return m_Point; }
        }
    }

    public static class Physics2D
    {
        // The engine's default query mask: every layer but "Ignore Raycast".
        private const int DefaultRaycastLayers = ~(1 << 2);

        private static readonly Dictionary<long, Collider2D[]> s_Contacts = new Dictionary<long, Collider2D[]>();

        // Every collider and body made, in the order made; a destroyed one is dropped when next looked at.
        private static readonly List<Collider2D> s_Colliders = new List<Collider2D>();
        private static readonly List<Rigidbody2D> s_Bodies = new List<Rigidbody2D>();

        internal static void Hook(Component made)
        {
            Engine.FrameStarted -= Step;
            Engine.FrameStarted += Step;
            if (made is Collider2D collider)
            {
                s_Colliders.Add(collider);
            }
            else
            {
                s_Bodies.Add((Rigidbody2D)made);
            }
        }

        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance)
        {
            return CastAll(new Shape2D(origin, Vector2.zero, 0f, 0f), direction, distance);
        }

        public static RaycastHit2D[] CircleCastAll(Vector2 origin, float radius, Vector2 direction)
        {
            return CastAll(new Shape2D(origin, Vector2.zero, 0f, radius), direction, float.PositiveInfinity);
        }

        public static RaycastHit2D[] BoxCastAll(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance)
        {
            return CastAll(new Shape2D(origin, size, angle, 0f), direction, distance);
        }

        public static Collider2D[] OverlapBoxAll(Vector2 point, Vector2 size, float angle)
        {
            return OverlapAll(new Shape2D(point, size, angle, 0f));
        }

        public static Collider2D[] OverlapPointAll(Vector2 point)
        {
            return OverlapAll(new Shape2D(point, Vector2.zero, 0f, 0f));
        }

        private static Collider2D[] OverlapAll(Shape2D query)
        {
            List<Collider2D> found = new List<Collider2D>();
            foreach (Collider2D c in Live(true))
            {
                if (Shape2D.Overlap(query, c.Shape()))
                {
                    found.Add(c);
                }
            }
            return found.ToArray();
        }

        private static RaycastHit2D[] CastAll(Shape2D query, Vector2 direction, float distance)
        {
            Vector2 dir = direction.normalized;
            List<RaycastHit2D> hits = new List<RaycastHit2D>();
            foreach (Collider2D c in Live(true))
            {
                Shape2D shape = c.Shape();
                float t;
                if (Shape2D.Cast(query, dir, distance, shape, out t))
                {
                    hits.Add(new RaycastHit2D(c, shape.ClosestPoint(query.center + dir * t), t));
                }
            }
            hits.Sort((a, b) => a.m_Distance.CompareTo(b.m_Distance));
            return hits.ToArray();
        }

        private static List<Collider2D> Live(bool query)
        {
            List<Collider2D> live = new List<Collider2D>();
            s_Colliders.RemoveAll(c => c == null);
            foreach (Collider2D c in s_Colliders)
            {
                if (c.enabled && c.gameObject.activeInHierarchy && (!query || (DefaultRaycastLayers & (1 << c.gameObject.layer)) != 0))
                {
                    live.Add(c);
                }
            }
            return live;
        }

        // The engine's trigger rules: a pair meets when one of them is a trigger and one has a body (its own
        // or a parent's Rigidbody2D, as src's entities carry); colliders of one object or one body never meet.
        private static void Step()
        {
            // Unlike the engine, physics here runs once per Engine.FrameStarted with the frame's
            // Time.deltaTime, not on a fixed timestep. No collision is resolved, so bodies pass
            // through one another. Only enter and exit messages are sent, where the engine would
            // also send OnTriggerStay2D every step and OnCollisionEnter2D and its kin for
            // non-trigger pairs.
            s_Bodies.RemoveAll(b => b == null);
            foreach (Rigidbody2D body in s_Bodies.Where(b => b.gameObject.activeInHierarchy).ToList())
            {
                body.Move(Time.deltaTime);
            }
            List<Collider2D> live = Live(false);
            Shape2D[] shapes = new Shape2D[live.Count];
            Rigidbody2D[] bodies = new Rigidbody2D[live.Count];
            for (int i = 0; i < live.Count; i++)
            {
                shapes[i] = live[i].Shape();
                bodies[i] = live[i].GetComponentInParent<Rigidbody2D>();
            }
            HashSet<long> touching = new HashSet<long>();
            List<Collider2D[]> entered = new List<Collider2D[]>();
            for (int i = 0; i < live.Count; i++)
            {
                for (int j = i + 1; j < live.Count; j++)
                {
                    if (!(live[i].isTrigger || live[j].isTrigger) || (bodies[i] == null && bodies[j] == null)
                        || bodies[i] == bodies[j] || live[i].gameObject == live[j].gameObject
                        || !Shape2D.Overlap(shapes[i], shapes[j]))
                    {
                        continue;
                    }
                    long key = Key(live[i], live[j]);
                    touching.Add(key);
                    if (!s_Contacts.ContainsKey(key))
                    {
                        s_Contacts[key] = new[] { live[i], live[j] };
                        entered.Add(s_Contacts[key]);
                    }
                }
            }
            List<Collider2D[]> exited = new List<Collider2D[]>();
            foreach (KeyValuePair<long, Collider2D[]> contact in s_Contacts)
            {
                if (!touching.Contains(contact.Key))
                {
                    exited.Add(contact.Value);
                }
            }
            foreach (Collider2D[] pair in exited)
            {
                s_Contacts.Remove(Key(pair[0], pair[1]));
            }
            Deliver(entered, "OnTriggerEnter2D");
            Deliver(exited, "OnTriggerExit2D");
        }

        private static long Key(Collider2D a, Collider2D b)
        {
            int x = Math.Min(a.GetInstanceID(), b.GetInstanceID());
            int y = Math.Max(a.GetInstanceID(), b.GetInstanceID());
            return ((long)x << 32) | (uint)y;
        }

        // A destroyed collider gets no message; the other one still hears that it left.
        private static void Deliver(List<Collider2D[]> pairs, string message)
        {
            foreach (Collider2D[] pair in pairs)
            {
                if (pair[0] != null)
                {
                    pair[0].gameObject.SendMessage(message, pair[1]);
                }
                if (pair[1] != null)
                {
                    pair[1].gameObject.SendMessage(message, pair[0]);
                }
            }
        }
    }

    // A box (half size along its turned axes) grown by a radius: a circle has no box, a box no radius, a point neither.
    internal struct Shape2D
    {
        public Vector2 center;
        private Vector2 half;
        private float radius;
        private Vector2 ux;
        private Vector2 uy;

        public Shape2D(Vector2 center, Vector2 size, float angle, float radius)
        {
            this.center = center;
            half = size * 0.5f;
            this.radius = radius;
            float a = angle * Mathf.Deg2Rad;
            ux = new Vector2((float)Math.Cos(a), (float)Math.Sin(a));
            uy = new Vector2(-ux.y, ux.x);
        }

        private float Reach
        {
            get { return half.magnitude + radius; }
        }

        private Shape2D Moved(Vector2 by)
        {
            Shape2D s = this;
            s.center += by;
            return s;
        }

        public Bounds Bounds(float z)
        {
            float ex = Math.Abs(half.x * ux.x) + Math.Abs(half.y * uy.x) + radius;
            float ey = Math.Abs(half.x * ux.y) + Math.Abs(half.y * uy.y) + radius;
            return new Bounds(new Vector3(center.x, center.y, z), new Vector3(2f * ex, 2f * ey, 0f));
        }

        private Vector2 ClampLocal(Vector2 p, out Vector2 local)
        {
            Vector2 d = p - center;
            local = new Vector2(Vector2.Dot(d, ux), Vector2.Dot(d, uy));
            return new Vector2(Mathf.Clamp(local.x, -half.x, half.x), Mathf.Clamp(local.y, -half.y, half.y));
        }

        public Vector2 ClosestPoint(Vector2 p)
        {
            Vector2 local;
            Vector2 q = ClampLocal(p, out local);
            Vector2 off = local - q;
            if (off.magnitude <= radius)
            {
                return p;
            }
            q += off.normalized * radius;
            return center + ux * q.x + uy * q.y;
        }

        private float Distance(Vector2 p)
        {
            Vector2 local;
            Vector2 q = ClampLocal(p, out local);
            return (local - q).magnitude - radius;
        }

        private float Extent(Vector2 axis)
        {
            return Math.Abs(half.x * Vector2.Dot(ux, axis)) + Math.Abs(half.y * Vector2.Dot(uy, axis)) + radius;
        }

        public static bool Overlap(Shape2D a, Shape2D b)
        {
            if (b.half == Vector2.zero)
            {
                return a.Distance(b.center) <= b.radius;
            }
            if (a.half == Vector2.zero)
            {
                return b.Distance(a.center) <= a.radius;
            }
            foreach (Vector2 axis in new[] { a.ux, a.uy, b.ux, b.uy })
            {
                if (Math.Abs(Vector2.Dot(a.center - b.center, axis)) > a.Extent(axis) + b.Extent(axis))
                {
                    return false;
                }
            }
            return true;
        }

        // Sweeps the query along dir: samples the stretch where it can reach the target, then narrows the first touch.
        public static bool Cast(Shape2D query, Vector2 dir, float distance, Shape2D target, out float hit)
        {
            hit = 0f;
            if (Overlap(query, target))
            {
                return true;
            }
            float reach = query.Reach + target.Reach;
            float along = Vector2.Dot(target.center - query.center, dir);
            float t0 = Math.Max(0f, along - reach);
            float t1 = Math.Min(distance, along + reach);
            // A target farther from the line of the sweep than both shapes reach is never met.
            if (dir == Vector2.zero || t0 > t1 || (target.center - query.center - dir * along).magnitude > reach)
            {
                return false;
            }
            // The engine finds the first contact exactly. Here it is the first of 65 evenly spaced
            // samples that overlaps, narrowed by 20 halvings toward the sample before it. The
            // returned distance and point are therefore close to the engine's but not exact.
            const int Steps = 64;
            float before = t0;
            for (int i = 0; i <= Steps; i++)
            {
                float t = t0 + (t1 - t0) * i / Steps;
                if (Overlap(query.Moved(dir * t), target))
                {
                    for (int k = 0; k < 20; k++)
                    {
                        float mid = (before + t) * 0.5f;
                        if (Overlap(query.Moved(dir * mid), target))
                        {
                            t = mid;
                        }
                        else
                        {
                            before = mid;
                        }
                    }
                    hit = t;
                    return true;
                }
                before = t;
            }
            return false;
        }
    }
}
