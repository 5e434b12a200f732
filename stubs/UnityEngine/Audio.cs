// Stand-in for the engine's audio (part of the headless engine stand-in): sources play on the engine clock,
// nothing is heard, and each start prints one line.
namespace UnityEngine
{
    public static class AudioSettings
    {
        public static double dspTime { get { return EngineHost.TimeGet(); } }
    }

    public class AudioSource : Behaviour
    {
        private AudioClip m_clip;
        private bool m_started;
        private double m_start;
        private double m_end = double.PositiveInfinity;

        public float volume = 1f;
        public float pan;
        public bool loop;
        public bool playOnAwake = true;

        // Giving a source another clip stops it, as in the engine.
        public AudioClip clip
        {
            get { return m_clip; }
            set
            {
                if (value != m_clip) m_started = false;
                m_clip = value;
            }
        }

        // True from the call that starts the clip (a delayed or scheduled start included) until it ends:
        // its length after the start unless looping, or the scheduled end time, whichever comes first.
        public bool isPlaying
        {
            get
            {
                if (!m_started || m_clip == null) return false;
                double end = loop ? m_end : System.Math.Min(m_end, m_start + m_clip.length);
                return AudioSettings.dspTime < end;
            }
        }

        public void Play() { Begin(AudioSettings.dspTime); }

        public void PlayDelayed(float delay) { Begin(AudioSettings.dspTime + delay); }

        public void PlayScheduled(double time) { Begin(time); }

        public void SetScheduledEndTime(double time) { m_end = time; }

        public void Stop() { m_started = false; }

        private void Begin(double start)
        {
            if (m_clip == null) return;
            m_started = true;
            m_start = start;
            m_end = double.PositiveInfinity;
            EngineHost.Print("audio: " + m_clip.name);
        }
    }
}
