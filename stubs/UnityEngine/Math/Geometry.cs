// Stand-in for the engine's Rect, Bounds, Ray, Ray2D and Resolution (outside library): plain value types.
using System;
using System.Globalization;

namespace UnityEngine
{
    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})",
                x, y, width, height);
        }
    }

    // An axis-aligned box given by its centre and size.
    public struct Bounds
    {
        public Vector3 center;
        public Vector3 size;

        public Bounds(Vector3 center, Vector3 size)
        {
            this.center = center;
            this.size = size;
        }

        // Boundary points count as inside, as in the engine.
        public bool Contains(Vector3 point)
        {
            Vector3 e = size * 0.5f;
            return Math.Abs(point.x - center.x) <= e.x && Math.Abs(point.y - center.y) <= e.y
                && Math.Abs(point.z - center.z) <= e.z;
        }

        public Vector3 ClosestPoint(Vector3 point)
        {
            Vector3 e = size * 0.5f;
            return new Vector3(Mathf.Clamp(point.x, center.x - e.x, center.x + e.x),
                Mathf.Clamp(point.y, center.y - e.y, center.y + e.y),
                Mathf.Clamp(point.z, center.z - e.z, center.z + e.z));
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "Center: {0}, Extents: {1}", center, size * 0.5f);
        }
    }

    public struct Ray
    {
        private Vector3 m_Origin;
        private Vector3 m_Direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            m_Origin = origin;
            m_Direction = direction.normalized;
        }

        public Vector3 origin
        {
            get { return m_Origin; }
        }

        public Vector3 direction
        {
            get { return m_Direction; }
        }
    }

    public struct Ray2D
    {
        private Vector2 m_Origin;
        private Vector2 m_Direction;

        public Ray2D(Vector2 origin, Vector2 direction)
        {
            m_Origin = origin;
            m_Direction = direction.normalized;
        }

        public Vector2 origin
        {
            get { return m_Origin; }
        }

        public Vector2 direction
        {
            get { return m_Direction; }
        }
    }

    public struct Resolution
    {
        public int width { get; set; }

        public int height { get; set; }

        public override string ToString()
        {
            // Unity's Resolution also holds a refresh rate and adds it to this text, which this
            // stub leaves out.
            return width + " x " + height;
        }
    }
}
