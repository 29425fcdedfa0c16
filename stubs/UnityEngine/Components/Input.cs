// Stand-in for the game engine's Input, Screen and Gizmos (outside library): the player is headless, so no key
// is ever down; the one pointer (mouse button 0, a finger) is pressed, moved and lifted by the host, and a press
// or a lift is seen in the frame after it; the screen is a phone's portrait display; gizmos draw nothing.
namespace UnityEngine
{
    public static class Input
    {
        private static Vector3 s_Position;
        private static bool s_Held;
        private static int s_DownFrame = -1;
        private static int s_UpFrame = -1;

        public static bool multiTouchEnabled { get; set; } = true;

        public static bool anyKeyDown
        {
            get { return false; }
        }

        public static Vector3 mousePosition
        {
            get { return s_Position; }
        }

        /// <summary>Puts the pointer down at a screen position.</summary>
        public static void Press(Vector3 position)
        {
            s_Position = position;
            s_Held = true;
            s_DownFrame = Time.frameCount + 1;
        }

        /// <summary>Moves the pointer, held or not, to a screen position.</summary>
        public static void Move(Vector3 position)
        {
            s_Position = position;
        }

        /// <summary>Lifts the pointer where it is.</summary>
        public static void Lift()
        {
            s_Held = false;
            s_UpFrame = Time.frameCount + 1;
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return false;
        }

        public static bool GetMouseButton(int button)
        {
            return button == 0 && s_Held;
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && Time.frameCount == s_DownFrame;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && Time.frameCount == s_UpFrame;
        }
    }

    public static class Screen
    {
        private static int s_Width = 1080;
        private static int s_Height = 1920;

        public static int width
        {
            get { return s_Width; }
        }

        internal static int Height
        {
            get { return s_Height; }
        }

        public static bool fullScreen { get; set; } = true;

        public static Resolution currentResolution
        {
            get { return new Resolution { width = s_Width, height = s_Height }; }
        }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            s_Width = width;
            s_Height = height;
            fullScreen = fullscreen;
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }

        public static void DrawSphere(Vector3 center, float radius)
        {
        }
    }
}
