// Part of the stand-in for the Unity engine: silent audio that keeps time on the stand-in's clock.
namespace UnityEngine
{
    // A blank placeholder with a name and a length in seconds.
    public class AudioClip : Object
    {
        public float length { get; private set; }

        internal AudioClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }
    }

    /// <summary>
    /// Plays silently in unscaled time: isPlaying turns false once the clip's length has passed, unless loop.
    /// </summary>
    public class AudioSource : Behaviour
    {
        [SerializeField] private AudioClip m_Clip;
        public bool loop;
        public bool mute;
        public float volume = 1;

        private bool m_Playing;
        private bool m_Paused;
        private float m_Start;
        private float m_PausedAt;

        public AudioClip clip
        {
            get { return m_Clip; }
            set { m_Clip = value; Stop(); }
        }

        private float Elapsed
        {
            get { return m_Paused ? m_PausedAt : Time.unscaledTime - m_Start; }
        }

        public bool isPlaying
        {
            get { return m_Playing && !m_Paused && m_Clip != null && (loop || Elapsed < m_Clip.length); }
        }

        public float time
        {
            get
            {
                if (!m_Playing || m_Clip == null || m_Clip.length <= 0)
                {
                    return 0;
                }
                return loop ? Elapsed % m_Clip.length : Mathf.Min(Elapsed, m_Clip.length);
            }
            set { m_Start = Time.unscaledTime - value; m_PausedAt = value; }
        }

        public void Play()
        {
            m_Playing = true;
            m_Paused = false;
            m_Start = Time.unscaledTime;
        }

        public void Stop()
        {
            m_Playing = false;
            m_Paused = false;
        }

        public void Pause()
        {
            if (isPlaying)
            {
                m_PausedAt = Elapsed;
                m_Paused = true;
            }
        }

        public void UnPause()
        {
            if (m_Paused)
            {
                m_Paused = false;
                m_Start = Time.unscaledTime - m_PausedAt;
            }
        }

        // One-shots overlap the source's own clip and are not tracked.
        public void PlayOneShot(AudioClip clip, float volumeScale = 1) { }
    }
}
