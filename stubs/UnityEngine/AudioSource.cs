// Stand-in for UnityEngine.AudioSource: a sound player's state (nothing is heard). A clip that is
// not looping stops being "playing" once its length of game time has passed.
namespace UnityEngine
{
    /// <summary>
    /// Nothing is heard: playback is a clock from Time.time, scaled by |pitch|. PlayOneShot and
    /// PlayClipAtPoint are empty and change no state, where Unity plays the clip.
    /// </summary>
    public sealed class AudioSource : Behaviour
    {
        private bool m_Playing;
        private bool m_Paused;
        private float m_StartTime;
        private float m_PausedAt;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float panStereo { get; set; }
        public float spatialBlend { get; set; }
        public int priority { get; set; } = 128;
        public bool ignoreListenerPause { get; set; }
        public bool bypassEffects { get; set; }
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;

        public bool isPlaying
        {
            get
            {
                if (!m_Playing || m_Paused) return false;
                if (!loop && clip != null && clip.length > 0f && Elapsed() >= clip.length)
                {
                    m_Playing = false;
                }
                return m_Playing;
            }
        }

        public float time
        {
            get
            {
                if (!m_Playing) return 0f;
                float t = m_Paused ? m_PausedAt : Elapsed();
                if (clip != null && clip.length > 0f && loop) t %= clip.length;
                return t;
            }
            set
            {
                m_StartTime = Time.time - value / (pitch != 0f ? System.Math.Abs(pitch) : 1f);
                m_PausedAt = value;
            }
        }

        private float Elapsed() => (Time.time - m_StartTime) * System.Math.Abs(pitch);

        public void Play()
        {
            m_Playing = true;
            m_Paused = false;
            m_StartTime = Time.time;
        }

        /// <summary>
        /// Ignores the delay and starts at once.
        /// </summary>
        public void Play(ulong delay) => Play();
        public void PlayDelayed(float delay) { Play(); m_StartTime += delay; }

        public void PlayOneShot(AudioClip clip)
        {
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
        }

        public void Stop()
        {
            m_Playing = false;
            m_Paused = false;
        }

        public void Pause()
        {
            if (!m_Playing || m_Paused) return;
            m_PausedAt = Elapsed();
            m_Paused = true;
        }

        public void UnPause()
        {
            if (!m_Paused) return;
            m_Paused = false;
            m_StartTime = Time.time - m_PausedAt / (pitch != 0f ? System.Math.Abs(pitch) : 1f);
        }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
        {
        }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
        {
        }
    }
}
