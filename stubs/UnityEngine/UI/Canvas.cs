// Stand-in for the game engine's canvas components (outside library): Canvas, CanvasGroup and the UI helpers on a canvas; they hold their settings, nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        public float scaleFactor { get; set; } = 1f;

        public Camera worldCamera { get; set; }

        // Nothing is laid out or drawn, so there is nothing to bring up to date.
        public static void ForceUpdateCanvases()
        {
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;

        public bool interactable { get; set; } = true;
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : UIBehaviour
    {
        public float matchWidthOrHeight { get; set; }
    }

    [RequireComponent(typeof(RectTransform))]
    public class RectMask2D : UIBehaviour
    {
    }

    [RequireComponent(typeof(RectTransform))]
    public class AspectRatioFitter : UIBehaviour
    {
        public enum AspectMode
        {
            None = 0,
            FitInParent = 3
        }

        public AspectMode aspectMode { get; set; }

        public float aspectRatio { get; set; } = 1f;
    }

    public interface ILayoutController
    {
        void SetLayoutHorizontal();

        void SetLayoutVertical();
    }

    public interface ILayoutSelfController : ILayoutController
    {
    }

    public static class LayoutUtility
    {
        // No component here reports a layout size (no fonts or sprite sizes are known), and with none the engine answers 0.
        public static float GetPreferredSize(RectTransform rect, int axis)
        {
            return 0f;
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour
    {
    }

    public class HorizontalLayoutGroup : LayoutGroup
    {
    }

    public class VerticalLayoutGroup : LayoutGroup
    {
    }

    public class GridLayoutGroup : LayoutGroup
    {
    }

    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        float m_Horizontal;
        float m_Vertical = 1f;

        // 0 is the left or bottom, 1 the right or top; content is not laid out, so the position is kept as set.
        public Vector2 normalizedPosition
        {
            get { return new Vector2(m_Horizontal, m_Vertical); }
            set
            {
                m_Horizontal = value.x;
                m_Vertical = value.y;
            }
        }

        public float verticalNormalizedPosition
        {
            get { return m_Vertical; }
            set { m_Vertical = value; }
        }
    }
}
