// Stand-in for the game engine's art assets (outside library): blank Texture, Sprite and Material placeholders that keep what is set on them.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object
    {
        internal int m_Width;
        internal int m_Height;

        public int width
        {
            get { return m_Width; }
        }

        public int height
        {
            get { return m_Height; }
        }
    }

    public class Texture2D : Texture
    {
        /// <summary>
        /// Only the size is kept; there are no pixels, unlike Unity's Texture2D.
        /// </summary>
        public Texture2D(int width, int height)
        {
            m_Width = width;
            m_Height = height;
        }
    }

    public sealed class Sprite : Object
    {
        Texture2D m_Texture;
        Rect m_Rect;
        Vector2 m_Pivot;

        internal Sprite()
        {
        }

        public Texture2D texture
        {
            get { return m_Texture; }
        }

        /// <summary>
        /// Rect and pivot are stored but nothing here reads them back, while Unity's Sprite exposes
        /// both.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            Sprite s = new Sprite();
            s.m_Texture = texture;
            s.m_Rect = rect;
            s.m_Pivot = pivot;
            return s;
        }
    }

    // Shader properties are kept by name in lists, so a copied material gets its own; nothing is drawn with them.
    public class Material : Object
    {
        readonly List<string> m_Names = new List<string>();
        readonly List<object> m_Values = new List<object>();

        public int renderQueue { get; set; } = 2000;

        public void SetColor(string name, Color value)
        {
            Set(name, value);
        }

        public void SetFloat(string name, float value)
        {
            Set(name, value);
        }

        public void SetInt(string name, int value)
        {
            Set(name, (float)value);
        }

        public void SetTexture(string name, Texture value)
        {
            Set(name, value);
        }

        public void SetTextureOffset(string name, Vector2 value)
        {
            Set(name + "_ST.offset", value);
        }

        public Vector2 GetTextureOffset(string name)
        {
            int i = m_Names.IndexOf(name + "_ST.offset");
            return i < 0 ? Vector2.zero : (Vector2)m_Values[i];
        }

        public void SetOverrideTag(string tag, string value)
        {
            Set("tag:" + tag, value);
        }

        void Set(string name, object value)
        {
            int i = m_Names.IndexOf(name);
            if (i < 0)
            {
                m_Names.Add(name);
                m_Values.Add(value);
            }
            else
            {
                m_Values[i] = value;
            }
        }
    }
}
