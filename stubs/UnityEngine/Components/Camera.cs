// Stand-in for the game engine's Camera (outside library): an orthographic view along the camera's forward
// axis onto the simulated screen, with the engine's viewport and screen point maths; nothing is drawn.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        /// <summary>Half the view's height in world units (the engine's default is 5); set on the camera as the editor does.</summary>
        public float orthographicSize { get; set; } = 5f;

        /// <summary>The first enabled camera tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera c in FindObjectsOfType<Camera>())
                {
                    if (c.enabled && c.gameObject.tag == "MainCamera")
                    {
                        return c;
                    }
                }
                return null;
            }
        }

        private float HalfWidth
        {
            get { return orthographicSize * Screen.width / Screen.Height; }
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3(local.x / (2f * HalfWidth) + 0.5f, local.y / (2f * orthographicSize) + 0.5f, local.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * Screen.width, v.y * Screen.Height, v.z);
        }

        /// <summary>The ray starts on the camera's plane under the screen point and runs along the camera's forward axis.</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 local = new Vector3((position.x / Screen.width - 0.5f) * 2f * HalfWidth,
                (position.y / Screen.Height - 0.5f) * 2f * orthographicSize, 0f);
            Quaternion rotation = transform.rotation;
            return new Ray(transform.position + rotation * local, rotation * Vector3.forward);
        }
    }
}
