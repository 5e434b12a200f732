/*
 * Plays background music on two persistent AudioSources, one sounding and one waiting, so a new
 * track can start on the DSP clock at a period boundary of the old one. Schedule either arms a
 * short timer for a first play or, when music is already playing, queues the clip on the spare
 * source and sets the current source's scheduled end. ExplicitUpdate then starts the delayed first
 * play, swaps the two sources once the old one falls silent, or drives a fade-out begun by Stop.
 * Nothing happens until Enable(1) is called, and Schedule can only find clips that Load has
 * brought in.
 */
using UnityEngine;

using System.Diagnostics;

public class CMusicSequencer : TManagerSingleton<CMusicSequencer>
{
    private const string DEBUG_PRINT_SCOPE = "MS";
    /// <summary>
    /// Seconds, counted in fixed 20 ms CTimer steps, that a first play waits before it is handed to
    /// PlayScheduled.
    /// </summary>
    private const float DELAY_FIRST = 0.5f;

    private AudioClip[] m_clips;
    private AudioSource m_sourceCurrent;
    private AudioSource m_sourceNext;
    private AudioClip m_clipCurrent;
    private AudioClip m_clipNext;
    /// <summary>
    /// DSP time at which the current clip was scheduled to start; Schedule measures the period
    /// phase from it.
    /// </summary>
    private double m_timeCurrent;
    private double m_timeNext;
    private float m_faderDuration;
    private float m_faderVolume;
    private bool m_enabled;
    private CTimer m_timer = new CTimer();
    /// <summary>
    /// A negative value means no first play is pending; otherwise it holds the extra delay passed
    /// to PlayScheduled.
    /// </summary>
    private float m_scheduleDelayFirst = -1.0f;
    /// <summary>
    /// A fresh CTimer reads zero and counts as over, so no fade runs until Stop starts it.
    /// </summary>
    private CTimer m_fader = new CTimer();

    public override void ExplicitUpdate()
    {
        if (!EnabledIs())
        {
            return;
        }

        // The first play waits until the timer set in Schedule runs out; resetting the delay to -1
        // afterwards keeps this branch from firing again.
        if (m_clipCurrent != null && m_clipNext == null && !m_sourceCurrent.isPlaying && m_scheduleDelayFirst >= 0.0f)
        {
            m_timer.Update();

            if (m_timer.OverIs())
            {
                m_timeCurrent = AudioSettings.dspTime + m_scheduleDelayFirst;
                m_sourceCurrent.clip = m_clipCurrent;
                m_sourceCurrent.PlayScheduled(m_timeCurrent);
                m_scheduleDelayFirst = -1.0f;
            }
        }
        else if (m_clipNext != null && !m_sourceCurrent.isPlaying)
        {
            // Reached once the old source has stopped at its scheduled end while the queued source
            // plays; swapping makes the playing source current and frees the other for the next
            // Schedule.
            AudioSource sourceTemporal = m_sourceCurrent;
            m_sourceCurrent = m_sourceNext;
            m_sourceNext = sourceTemporal;
            m_clipCurrent = m_clipNext;
            m_clipNext = null;
            m_timeCurrent = m_timeNext;
            m_timeNext = 0.0;
        }
        else if (m_clipCurrent != null && m_faderDuration > 0.0f && !m_fader.OverIs())
        {
            // A fade only runs when no clip is queued, because the earlier branches take
            // precedence.
            m_fader.Update();

            // The fader counts down, so the ratio falls from 1 to 0 and the volume from the
            // captured level to silence; a 1 s fade at volume 0.8 with 0.25 s left gives 0.2.
            float ratio = m_fader.Get() / m_faderDuration;
            m_sourceCurrent.volume = Mathf.Lerp(0.0f, m_faderVolume, ratio);

            if (m_fader.OverIs())
            {
                StopCurrent();
            }
        }
    }

    protected override void Awake()
    {
        DontDestroyOnLoad(transform.gameObject);

        base.Awake();

        m_sourceCurrent = AudioSourceCreate();
        m_sourceNext = AudioSourceCreate();
    }

    //--------------------------------------------------------------------------------------------------
    // CONTROL
    //--------------------------------------------------------------------------------------------------

    public bool EnabledIs()
    {
        return m_enabled;
    }

    /// <summary>
    /// Only 1 enables; any other value disables and stops both sources at once.
    /// </summary>
    public void Enable(int a_enabled)
    {
        if (a_enabled == 1)
        {
            if (EnabledIs())
            {
                return;
            }

            m_enabled = true;
        }
        else
        {
            if (!EnabledIs())
            {
                return;
            }

            StopCurrent();
            StopNext();
            m_enabled = false;
        }
    }

    //--------------------------------------------------------------------------------------------------
    // LOAD
    //--------------------------------------------------------------------------------------------------

    public void Load(string a_folder)
    {
        if (!EnabledIs())
        {
            return;
        }

        // Old clips are released before the folder under Resources/Musics is loaded, so only one
        // folder's music is resident at a time.
        Unload();

        m_clips = Resources.LoadAll<AudioClip>("Musics/" + a_folder);
    }

    public void Unload()
    {
        if (m_clips != null)
        {
            for (int i = 0; i < m_clips.Length; i++)
            {
                if (m_clips[i] != null)
                {
                    Resources.UnloadAsset(m_clips[i]);
                }
            }

            m_clips = null;
        }
    }

    //--------------------------------------------------------------------------------------------------
    // PLAY
    //--------------------------------------------------------------------------------------------------

    public void Schedule(string a_name, float a_volume, float a_delay, int a_periodMs, bool a_loop)
    {
        if (!EnabledIs())
        {
            return;
        }

        AudioClip clip = ClipFind(a_name);
        double time = AudioSettings.dspTime;


        if ((m_sourceCurrent.clip != null) && m_sourceCurrent.isPlaying)
        {
            // With 2.3 s elapsed and a 1000 ms period, the modulus is 300 and the next clip waits
            // 700 ms beyond a_delay; landing exactly on a boundary gives modulus 0 and a
            // full-period wait. a_periodMs must be nonzero, or % throws DivideByZeroException.
            float durationCurrent = (float)(time - m_timeCurrent);
            int timeCurrentMs = Mathf.RoundToInt(durationCurrent * 1000.0f);
            int modulusMs = timeCurrentMs % a_periodMs;
            int delayMs = a_periodMs - modulusMs;

            m_timeNext = time + a_delay;
            m_timeNext += (delayMs * 0.001f);
            // The current source ends at the same DSP time the next one starts, so the handover
            // leaves no gap or overlap.
            m_sourceCurrent.SetScheduledEndTime(m_timeNext);

            m_clipNext = clip;
            m_sourceNext.clip = m_clipNext;
            m_sourceNext.volume = a_volume;
            m_sourceNext.loop = a_loop;
            m_sourceNext.PlayScheduled(m_timeNext);
        }
        else
        {
            // The clip is only assigned here; ExplicitUpdate makes the PlayScheduled call once
            // DELAY_FIRST has passed.
            m_scheduleDelayFirst = a_delay;
            m_clipCurrent = clip;
            m_sourceCurrent.clip = m_clipCurrent;
            m_sourceCurrent.volume = a_volume;
            m_sourceCurrent.loop = a_loop;
            m_timer.Start(DELAY_FIRST);
        }
    }

    public void Stop(float a_fadingDuration)
    {
        // A queued clip is discarded before the current one is handled.
        if (m_clipNext != null)
        {
            StopNext();
        }

        if (m_clipCurrent == null)
        {
            return;
        }

        // A fade starts only if the source is actually sounding and the duration is positive;
        // otherwise the music stops immediately.
        if (m_sourceCurrent.isPlaying && a_fadingDuration > 0.0f)
        {
            m_faderVolume = m_sourceCurrent.volume;
            m_fader.Start(a_fadingDuration);
            m_faderDuration = a_fadingDuration;
        }
        else
        {
            StopCurrent();
        }
    }

    /// <summary>
    /// The fader state is cleared even when no clip is current, so a later Schedule starts without
    /// a leftover fade.
    /// </summary>
    private void StopCurrent()
    {
        m_fader.Clear();
        m_faderDuration = 0.0f;
        m_faderVolume = 0.0f;

        if (m_clipCurrent != null)
        {
            m_sourceCurrent.Stop();
            m_sourceCurrent.clip = null;
            m_clipCurrent = null;
        }
    }

    private void StopNext()
    {
        if (m_clipNext != null)
        {
            m_sourceNext.Stop();
            m_sourceNext.clip = null;
            m_clipNext = null;
        }
    }

    private AudioSource AudioSourceCreate()
    {
        // Each source lives on its own child object marked DontDestroyOnLoad, so it survives scene
        // loads along with the manager; loop stays true until Schedule sets it.
        GameObject objectSource = new GameObject("Source");
        DontDestroyOnLoad(objectSource);
        objectSource.transform.parent = transform;

        AudioSource instance = objectSource.AddComponent<AudioSource>();
        instance.clip = null;
        instance.playOnAwake = false;
        instance.loop = true;

        return instance;
    }

    /// <summary>
    /// Linear search by exact name using the culture-sensitive string.CompareTo; it returns null
    /// when nothing is loaded or no name matches.
    /// </summary>
    private AudioClip ClipFind(string a_name)
    {
        if (m_clips != null)
        {
            for (int i = 0; i < m_clips.Length; i++)
            {
                if (a_name.CompareTo(m_clips[i].name) == 0)
                {
                    return m_clips[i];
                }
            }
        }

        return null;
    }

    [Conditional("DEBUG_CONSOLE")]
    private void DebugPrint(string a_message)
    {
    }
}
