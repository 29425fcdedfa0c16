// Stand-in for the game engine's audio (outside library): AudioClip, AudioListener and AudioSource keep their
// state and play on the simulated clock; no sound is made.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        internal float m_Length;

        internal AudioClip()
        {
        }

        public float length
        {
            get { return m_Length; }
        }
    }

    public class AudioListener : Behaviour
    {
        public static bool pause { get; set; }
    }

    public class AudioSource : Behaviour
    {
        private bool m_Playing;
        private float m_Started;

        public AudioClip clip { get; set; }

        public bool loop { get; set; }

        public float volume { get; set; } = 1f;

        // A clip plays for its length in unscaled time, or until stopped when it loops.
        public bool isPlaying
        {
            get { return m_Playing && clip != null && (loop || Time.unscaledTime - m_Started < clip.length); }
        }

        public void Play()
        {
            if (!isActiveAndEnabled)
            {
                return;
            }
            m_Playing = true;
            m_Started = Time.unscaledTime;
        }

        public void Stop()
        {
            m_Playing = false;
        }
    }
}
