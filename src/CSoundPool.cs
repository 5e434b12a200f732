/*
 * Owns a fixed array of non-looping AudioSources on child objects of a given transform and hands
 * out idle ones. Allocate must run first; before that the count is zero, so every loop does
 * nothing and AvailableFind returns null. ExplicitUpdate, called each tick, clears the clip of any
 * source that has finished.
 */
using UnityEngine;

public class CSoundPool
{
    public CSoundPool()
    {
    }

    public void Allocate(Transform a_parent, int a_countMax)
    {
        m_instanceCountMax = a_countMax;
        m_instances = new AudioSource[m_instanceCountMax];

        for (int i = 0; i < m_instanceCountMax; i++)
        {
            GameObject objectSource = new GameObject("Source");
            Object.DontDestroyOnLoad(objectSource);
            objectSource.transform.parent = a_parent;

            m_instances[i] = objectSource.AddComponent<AudioSource>();
            m_instances[i].clip = null;
            m_instances[i].playOnAwake = false;
            m_instances[i].loop = false;
        }
    }

    /// <summary>
    /// Returns the lowest-indexed source that is not playing, or null when all are busy.
    /// </summary>
    public AudioSource AvailableFind()
    {
        for (int i = 0; i < m_instanceCountMax; i++)
        {
            if (!m_instances[i].isPlaying)
            {
                return m_instances[i];
            }
        }

        return null;
    }

    public void StopAll()
    {
        for (int i = 0; i < m_instanceCountMax; i++)
        {
            AudioSource instance = m_instances[i];

            // Only sources that hold a clip and are playing get stopped; clearing their clip
            // leaves ExplicitUpdate nothing to release.
            if (instance != null && instance.clip != null && instance.isPlaying)
            {
                instance.Stop();
                instance.clip = null;
            }
        }
    }

    public void ExplicitUpdate()
    {
        for (int i = 0; i < m_instanceCountMax; i++)
        {
            AudioSource instance = m_instances[i];

            if (!instance.isPlaying && instance.clip != null)
            {
                instance.clip = null;
            }
        }
    }

    private int m_instanceCountMax;
    private AudioSource[] m_instances;
}
