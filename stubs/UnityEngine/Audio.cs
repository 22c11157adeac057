// Stand-in for Unity's audio: sources keep clip, volume and playing state over Time.time; clips keep their samples;
// the microphone records silence.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        private float[] m_Data = new float[0];

        public int samples { get; private set; }
        public int channels { get; private set; } = 1;
        public int frequency { get; private set; }

        /// <summary>Seconds.</summary>
        public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, m_Data = new float[lengthSamples * channels] };
        }

        /// <summary>Reads interleaved samples from offsetSamples on, wrapping at the clip's end.</summary>
        public bool GetData(float[] data, int offsetSamples)
        {
            if (m_Data.Length == 0)
            {
                return false;
            }
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = m_Data[(offsetSamples * channels + i) % m_Data.Length];
            }
            return true;
        }

        /// <summary>Writes interleaved samples from offsetSamples on, wrapping at the clip's end.</summary>
        public bool SetData(float[] data, int offsetSamples)
        {
            if (m_Data.Length == 0)
            {
                return false;
            }
            for (int i = 0; i < data.Length; i++)
            {
                m_Data[(offsetSamples * channels + i) % m_Data.Length] = data[i];
            }
            return true;
        }
    }

    public class AudioSource : Behaviour
    {
        private bool m_Playing;
        private float m_Stamp;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public float spatialBlend { get; set; }
        public float minDistance { get; set; } = 1f;

        /// <summary>From Play (which starts the clip over) until the clip's length has passed, until Stop for a looping source.</summary>
        public bool isPlaying
        {
            get { return isActiveAndEnabled && m_Playing && clip != null && (loop || Time.time - m_Stamp < clip.length); }
        }

        public void Play()
        {
            m_Playing = true;
            m_Stamp = Time.time;
        }

        public void Stop() { m_Playing = false; }

        /// <summary>Not playing until Play starts the clip again.</summary>
        public void Pause() { m_Playing = false; }
    }

    public class AudioListener : Behaviour
    {
    }

    /// <summary>One device, "Default", that records silence into a clip as Time goes on.</summary>
    public static class Microphone
    {
        private static AudioClip s_Clip;
        private static bool s_Loop;
        private static float s_StartTime;

        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            s_Clip = AudioClip.Create("Microphone", lengthSec * frequency, 1, frequency, false);
            s_Loop = loop;
            s_StartTime = Time.time;
            return s_Clip;
        }

        public static void End(string deviceName) { s_Clip = null; }

        /// <summary>Until End, or until a non-looping clip is full.</summary>
        public static bool IsRecording(string deviceName)
        {
            return s_Clip != null && (s_Loop || Time.time - s_StartTime < s_Clip.length);
        }

        /// <summary>The sample being written: it advances with Time since Start, wrapping (looping) or held at the clip's end.</summary>
        public static int GetPosition(string deviceName)
        {
            if (s_Clip == null || s_Clip.samples == 0)
            {
                return 0;
            }
            int position = (int)((Time.time - s_StartTime) * s_Clip.frequency);
            return s_Loop ? position % s_Clip.samples : Mathf.Min(position, s_Clip.samples);
        }
    }
}
