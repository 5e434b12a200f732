/*
 * Counts elapsed time in whole milliseconds by adding a fixed 20 ms on each Update call, so it
 * measures update ticks rather than wall time; UPDATE_RATE works out to 50 ticks per second. Its
 * static helpers convert between seconds and milliseconds for itself and CTimer.
 */
using UnityEngine;

public class CTime
{
    private const float SECOND_TO_MILLIS = 1000.0f;
    private const float MILLIS_TO_SECOND = 0.001f;

    public const float UPDATE_DURATION = 0.02f;
    public const int UPDATE_DURATION_MILLIS = 20;
    public const float UPDATE_RATE = 1.0f / UPDATE_DURATION;

    // CORE ------------------------------------------------------------
    public static float SecondConvert(int a_time)
    {
        return a_time * MILLIS_TO_SECOND;
    }

    public static int MillisConvert(float a_time, bool a_assert)
    {
        // Rounds to the nearest millisecond; 0.0304 s gives 30.
        return (int)Mathf.Round(a_time * SECOND_TO_MILLIS);
    }

    public void Update()
    {
        m_timeMillis += UPDATE_DURATION_MILLIS;
    }

    public bool LowerIs(float a_time)
    {
        int timeMillis = MillisConvert(a_time, true);
        // True while the elapsed time has not passed a_time; after 3 updates (60 ms),
        // LowerIs(0.06f) is true.
        return m_timeMillis <= timeMillis;
    }

    public void Clear()
    {
        m_timeMillis = 0;
    }

    public int MillisGet()
    {
        return m_timeMillis;
    }

    public float Get()
    {
        return SecondConvert(m_timeMillis);
    }

    private int m_timeMillis;
}
