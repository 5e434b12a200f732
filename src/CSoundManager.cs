/*
 * Plays short sound effects through a fixed pool of eight AudioSources held by CSoundPool. Clips
 * come from two sets under Resources/Sounds: a persistent set loaded whether or not the manager is
 * enabled, and a dynamic set that can be swapped or dropped. Play takes the first idle source and
 * looks for the clip in the dynamic set before the persistent one. ExplicitUpdate lets the pool
 * release the clips of finished sources, and disabling stops every source.
 */
using UnityEngine;

using System.Diagnostics;

public class CSoundManager : TManagerSingleton<CSoundManager>
{
    private const string DEBUG_PRINT_SCOPE = "SO";
    private const int SOURCE_COUNT_MAX = 8;

    private AudioClip[] m_clipsPersistent;
    private AudioClip[] m_clipsDynamic;
    private bool m_enabled;
    private CSoundPool m_sources = new CSoundPool();


    // CORE ------------------------------------------------------------
    public override void ExplicitUpdate()
    {
        if (!EnabledIs())
        {
            return;
        }

        m_sources.ExplicitUpdate();
    }

    [Conditional("DEBUG_CONSOLE")]
    public static void DebugPrint(string a_message)
    {
    }


    // COMPONENT -------------------------------------------------------
    protected override void Awake()
    {
        DontDestroyOnLoad(transform.gameObject);

        base.Awake();

        m_sources.Allocate(transform, SOURCE_COUNT_MAX);
    }


    // CONTROL ---------------------------------------------------------
    public bool EnabledIs()
    {
        return m_enabled;
    }

    /// <summary>
    /// Only 1 enables; any other value disables and stops all sources.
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

            StopAll();
            m_enabled = false;
        }
    }


    // LOAD ------------------------------------------------------------
    public void PersistentLoad(string a_folder)
    {
        // Unlike DynamicLoad, this does not check the enabled flag.
        m_clipsPersistent = Load(m_clipsPersistent, a_folder);
    }

    public void DynamicLoad(string a_folder)
    {
        if (!EnabledIs())
        {
            return;
        }

        m_clipsDynamic = Load(m_clipsDynamic, a_folder);
    }

    public void DynamicUnload()
    {
        Unload(m_clipsDynamic);
        m_clipsDynamic = null;
    }

    /// <summary>
    /// Unloads the previous set's assets and returns the new set; the caller must store the result.
    /// </summary>
    private AudioClip[] Load(AudioClip[] a_clips, string a_folder)
    {
        Unload(a_clips);

        return Resources.LoadAll<AudioClip>("Sounds/" + a_folder);
    }

    private void Unload(AudioClip[] a_clips)
    {
        if (a_clips != null)
        {
            for (int i = 0; i < a_clips.Length; i++)
            {
                if (a_clips[i] != null)
                {
                    Resources.UnloadAsset(a_clips[i]);
                }
            }

            a_clips = null;
        }
    }


    // PLAY ------------------------------------------------------------
    public void Play(string a_name, float a_volume, float a_delay, float a_pan)
    {
        if (!EnabledIs())
        {
            return;
        }

        // When all eight sources are busy, the sound is dropped without notice.
        AudioSource source = m_sources.AvailableFind();

        if (source != null)
        {
            // ClipFind returns null when neither set has the name.
            source.clip = ClipFind(a_name);
            source.volume = a_volume;
            source.pan = a_pan;

            // Exactly zero plays at once; any other value is passed to PlayDelayed as seconds.
            if (a_delay == 0.0f)
            {
                source.Play();
            }
            else
            {
                source.PlayDelayed(a_delay);
            }
        }
    }

    public void StopAll()
    {
        m_sources.StopAll();
    }

    private AudioClip ClipFind(string a_name)
    {
        // The dynamic set is searched first, so a dynamic clip shadows a persistent one with the
        // same name.
        AudioClip instance = ClipFind(m_clipsDynamic, a_name);

        if (instance == null)
        {
            instance = ClipFind(m_clipsPersistent, a_name);
        }

        return instance;
    }

    private AudioClip ClipFind(AudioClip[] a_clips, string a_name)
    {
        if (a_clips != null)
        {
            for (int i = 0; i < a_clips.Length; i++)
            {
                if (a_name.CompareTo(a_clips[i].name) == 0)
                {
                    return a_clips[i];
                }
            }
        }

        return null;
    }
}
