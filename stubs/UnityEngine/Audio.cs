// Stand-in for Unity's AudioSource and AudioClip: no sound is output, but a source plays for the
// clip's length (unscaled time, as audio is) and a clip keeps its samples.
using System;

namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        [NonSerialized] bool m_Playing;
        [NonSerialized] float m_StartTime;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;

        public bool isPlaying
        {
            get
            {
                if (!m_Playing || clip == null || !isActiveAndEnabled) return false;
                return loop || (Time.unscaledTime - m_StartTime) * Mathf.Abs(pitch) < clip.length;
            }
        }

        public void Play()
        {
            m_Playing = true;
            m_StartTime = Time.unscaledTime;
        }

        public void Stop() { m_Playing = false; }

        /// <summary>The clip PlayOneShot played last (not part of Unity's API; for the host and tests).</summary>
        [field: NonSerialized] public AudioClip lastOneShot { get; private set; }

        public void PlayOneShot(AudioClip clip) { lastOneShot = clip; }
    }

    public class AudioClip : Object
    {
        internal float[] m_Data = new float[0];
        int m_Channels = 1;
        int m_Frequency = 44100;

        public float length { get { return m_Frequency == 0 ? 0f : m_Data.Length / m_Channels / (float)m_Frequency; } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream)
        {
            AudioClip c = new AudioClip { m_Data = new float[lengthSamples * channels], m_Channels = channels, m_Frequency = frequency };
            c.name = name;
            return c;
        }

        /// <summary>Fills data with the samples from offsetSamples on, wrapping round the clip.</summary>
        public bool GetData(float[] data, int offsetSamples)
        {
            if (m_Data.Length == 0) return false;
            for (int i = 0; i < data.Length; i++) data[i] = m_Data[(offsetSamples * m_Channels + i) % m_Data.Length];
            return true;
        }

        public bool SetData(float[] data, int offsetSamples)
        {
            if (m_Data.Length == 0) return false;
            for (int i = 0; i < data.Length; i++) m_Data[(offsetSamples * m_Channels + i) % m_Data.Length] = data[i];
            return true;
        }
    }
}
