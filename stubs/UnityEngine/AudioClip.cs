// Stand-in for UnityEngine.AudioClip: a sound's length and format (no samples are played).
namespace UnityEngine
{
    /// <summary>
    /// Samples live in a float array that Create allocates and SetData fills. Nothing is decoded or
    /// streamed, so LoadAudioData and UnloadAudioData just return true.
    /// </summary>
    public sealed class AudioClip : Object
    {
        private float[] m_Data = new float[0];

        public float length => frequency > 0 && channels > 0 ? (float)samples / frequency : 0f;
        public int samples { get; private set; }
        public int channels { get; private set; } = 1;
        public int frequency { get; private set; } = 44100;
        public bool loadInBackground => false;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            AudioClip clip = new AudioClip();
            clip.name = name;
            clip.samples = lengthSamples;
            clip.channels = channels;
            clip.frequency = frequency;
            clip.m_Data = new float[lengthSamples * channels];
            return clip;
        }

        public bool GetData(float[] data, int offsetSamples)
        {
            for (int i = 0; i < data.Length; i++)
            {
                int j = offsetSamples * channels + i;
                data[i] = j < m_Data.Length ? m_Data[j] : 0f;
            }
            return true;
        }

        public bool SetData(float[] data, int offsetSamples)
        {
            for (int i = 0; i < data.Length; i++)
            {
                int j = offsetSamples * channels + i;
                if (j < m_Data.Length) m_Data[j] = data[i];
            }
            return true;
        }

        public bool LoadAudioData() => true;
        public bool UnloadAudioData() => true;
    }
}
