/*
 * Countdown timer in milliseconds that loses 20 ms on each Update call, matching the CTime tick. A
 * new or cleared timer reads zero and counts as over, and Update does nothing once the timer is
 * over.
 */
using UnityEngine;

public class CTimer
{
    public CTimer()
    {
    }

    public void Update()
    {
        if (OverIs())
        {
            return;
        }

        // A duration that is not a multiple of 20 ms overshoots below zero: 30 ms becomes 10, then
        // -10, so Get can return a negative value.
        m_timeMillis -= CTime.UPDATE_DURATION_MILLIS;
    }

    public bool OverIs()
    {
        return m_timeMillis <= 0;
    }

    public bool LowerIs(float a_time)
    {
        int timeMillis = CTime.MillisConvert(a_time, m_assert);
        return m_timeMillis <= timeMillis;
    }

    public void Start(float a_duration)
    {
        m_assert = true;
        // Start(0.5f) sets 500 ms, which is over after 25 updates.
        Start(a_duration, m_assert);
    }

    public void Start(float a_duration, bool a_assert)
    {
        m_assert = a_assert;

        m_timeMillis = CTime.MillisConvert(a_duration, m_assert);
    }

    public void Add(float a_duration)
    {
        // Extends the remaining time by the converted duration.
        m_timeMillis += CTime.MillisConvert(a_duration, m_assert);
    }

    public void Clear()
    {
        m_timeMillis = 0;
    }

    public float Get()
    {
        return CTime.SecondConvert(m_timeMillis);
    }

    public int MillisGet()
    {
        return m_timeMillis;
    }

    private int m_timeMillis;
    private bool m_assert = true;
}
