// Stand-in for the game engine's UI graphics (outside library): Graphic, Text and Image hold what they would show; nothing renders.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Text : MaskableGraphic
    {
        string m_Text = "";

        // The engine keeps an empty string in place of null.
        public string text
        {
            get { return m_Text; }
            set { m_Text = value ?? ""; }
        }

        public int fontSize { get; set; } = 14;

        public TextAnchor alignment { get; set; } = TextAnchor.UpperLeft;
    }

    public class Image : MaskableGraphic
    {
        float m_FillAmount = 1f;

        public Sprite sprite { get; set; }

        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); }
        }
    }
}
