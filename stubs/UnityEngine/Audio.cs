// Stand-in for the Unity engine (UnityEngine): AudioSource, AudioClip, AudioListener. No sound device: a source keeps
// its settings and a play position that runs on unscaled time, so isPlaying/time answer as they would while playing.
using System;

namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic, Linear }
    public enum AudioVelocityUpdateMode { Auto, Dynamic = 2 }

    public class AudioClip : Object
    {
        internal int samples, frequency = 44100;
        /// <summary>Seconds.</summary>
        public float length => frequency > 0 ? (float)samples / frequency : 0f;

        /// <summary>The clip of a PCM .wav file: its length from the header (nothing is played, so no samples are kept).</summary>
        internal static AudioClip FromWav(byte[] b)
        {
            int channels = 0, rate = 0, bits = 0;
            for (int at = 12; b.Length >= 44 && at + 8 <= b.Length; at += 8 + BitConverter.ToInt32(b, at + 4))
            {
                var id = System.Text.Encoding.ASCII.GetString(b, at, 4);
                if (id == "fmt ") { channels = BitConverter.ToInt16(b, at + 10); rate = BitConverter.ToInt32(b, at + 12); bits = BitConverter.ToInt16(b, at + 22); }
                // Example: a data chunk of 176400 bytes with 2 channels of 16 bits gives 176400 /
                // (2 * 16 / 8) = 44100 samples, so length is 1 second at 44100 Hz.
                if (id == "data" && channels > 0 && bits > 0)
                    return new AudioClip { frequency = rate, samples = BitConverter.ToInt32(b, at + 4) / (channels * bits / 8) };
            }
            return null;
        }
    }

    public class AudioSource : Behaviour
    {
        AudioClip m_Clip;
        bool m_Playing;
        float m_StartReal, m_Offset; // play position = m_Offset + (now - m_StartReal) * pitch while playing

        public AudioClip clip { get => m_Clip; set { if (value != m_Clip) { Stop(); m_Clip = value; } } }
        public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }
        float m_Volume = 1f;
        public float pitch { get => m_Pitch; set { Rebase(); m_Pitch = value; } }
        float m_Pitch = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public int priority { get; set; } = 128;
        public float spatialBlend { get; set; }
        public float panStereo { get; set; }
        public float spread { get; set; }
        public float dopplerLevel { get; set; } = 1f;
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public AudioRolloffMode rolloffMode { get; set; }
        public AudioVelocityUpdateMode velocityUpdateMode { get; set; }
        public bool bypassEffects { get; set; }
        public bool bypassListenerEffects { get; set; }
        public bool bypassReverbZones { get; set; }
        public bool ignoreListenerPause { get; set; }
        public bool ignoreListenerVolume { get; set; }

        static float Now => Time.unscaledTime;
        float Position
        {
            get
            {
                float p = m_Offset + (m_Playing ? (Now - m_StartReal) * m_Pitch : 0f);
                float len = m_Clip != null ? m_Clip.length : 0f;
                return loop && len > 0 ? p % len : p;
            }
        }
        void Rebase() { m_Offset = Position; m_StartReal = Now; }

        public bool isPlaying
        {
            get
            {
                if (!m_Playing || m_Clip == null) return false;
                if (!loop && Position >= m_Clip.length) { m_Playing = false; m_Offset = 0f; return false; }
                return true;
            }
        }
        /// <summary>Play position in seconds.</summary>
        public float time
        {
            get => isPlaying ? Position : m_Offset;
            set { m_Offset = Mathf.Clamp(value, 0f, m_Clip != null ? m_Clip.length : 0f); m_StartReal = Now; }
        }
        public int timeSamples
        {
            get => m_Clip != null ? (int)(time * m_Clip.frequency) : 0;
            set => time = m_Clip != null && m_Clip.frequency > 0 ? (float)value / m_Clip.frequency : 0f;
        }

        public void Play()
        {
            if (m_Clip == null) return;
            if (m_Playing) m_Offset = 0f; // a position set while stopped is where play starts
            m_Playing = true; m_StartReal = Now;
        }
        public void Stop() { m_Playing = false; m_Offset = 0f; }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public AudioVelocityUpdateMode velocityUpdateMode { get; set; }
    }
}
