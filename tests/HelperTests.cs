// The pure helpers' rules: CDictionary's JSON, CTimer/CTime, CMath's interpolations and segment test, TPool.
using UnityEngine;
using Xunit;

public class HelperTests
{
    // Values written as int, long and string come back from the JSON text; wrong kinds and missing keys give the default.
    [Fact]
    public void DictionaryJsonRoundTrip()
    {
        CDictionary written = new CDictionary();
        written.Set("Int", 42);
        written.Set("Long", 5000000000L);
        written.Set("Text", "a \"quoted\" line\nand é");
        written.Set("Number", "12");

        CDictionary read = new CDictionary();
        read.Set("Old", 1);
        read.JsonDeserialize(written.JsonSerialize());
        Assert.False(read.Check("Old"));
        Assert.Equal(42, read.Get("Int", 0));
        Assert.Equal(42L, read.Get("Int", 0L));
        Assert.Equal(5000000000L, read.Get("Long", 0L));
        Assert.Equal("a \"quoted\" line\nand é", read.Get("Text", ""));
        Assert.Equal(12, read.Get("Number", 0));

        Assert.Equal(-1, read.Get("Long", -1));
        Assert.Equal(-1, read.Get("Text", -1));
        Assert.Equal(-1, read.Get("Missing", -1));
        Assert.Equal("none", read.Get("Missing", "none"));
        Assert.Equal("42", read.Get("Int", "none"));

        read.Clear();
        Assert.False(read.Check("Int"));
        Assert.Equal("{}", read.JsonSerialize());
    }

    // Text that is not a JSON object leaves the store as it was.
    [Fact]
    public void DictionaryJsonRejectsNonObjects()
    {
        CDictionary dictionary = new CDictionary();
        dictionary.Set("Kept", 7);
        foreach (string text in new[] { null, "", "not json", "[1,2]", "3", "{\"Cut\":" })
        {
            dictionary.JsonDeserialize(text);
            Assert.Equal(7, dictionary.Get("Kept", 0));
        }
    }

    // A timer counts down a frame (20 ms) at a time and stops once over; Add extends it; seconds are rounded to ms.
    [Fact]
    public void TimerCountsDownByFrames()
    {
        CTimer timer = new CTimer();
        Assert.True(timer.OverIs());
        timer.Start(0.05f);
        timer.Update();
        timer.Update();
        Assert.False(timer.OverIs());
        Assert.True(timer.LowerIs(0.01f));
        Assert.False(timer.LowerIs(0.009f));
        timer.Update();
        Assert.True(timer.OverIs());
        timer.Update();
        Assert.Equal(-10, timer.MillisGet());
        Assert.Equal(-0.01f, timer.Get(), 5);

        timer.Add(0.03f);
        Assert.Equal(20, timer.MillisGet());
        Assert.False(timer.OverIs());
        timer.Clear();
        Assert.True(timer.OverIs());

        timer.Start(0.0149f, false);
        Assert.Equal(15, timer.MillisGet());
    }

    // Elapsed time counts up a frame at a time; LowerIs holds up to and including the given time.
    [Fact]
    public void TimeCountsUpByFrames()
    {
        CTime time = new CTime();
        for (int i = 0; i < 3; i++)
        {
            time.Update();
        }
        Assert.Equal(60, time.MillisGet());
        Assert.Equal(0.06f, time.Get(), 5);
        Assert.True(time.LowerIs(0.06f));
        Assert.False(time.LowerIs(0.059f));
        time.Clear();
        Assert.Equal(0, time.MillisGet());
        Assert.Equal(2000, CTime.MillisConvert(2.0f, true));
        Assert.Equal(CTime.UPDATE_DURATION * 1000f, CTime.UPDATE_DURATION_MILLIS, 3);
    }

    // Segment against circle: the squared distance to the nearest point of the segment, -1 when out of reach.
    [Fact]
    public void MathSegmentCircleCheck()
    {
        Vector2 a = new Vector2(0f, 0f);
        Vector2 b = new Vector2(10f, 0f);
        Assert.Equal(9f, CMath.SegmentCircleCheck(a, b, new Vector2(5f, 3f), 3f), 4);
        Assert.Equal(-1f, CMath.SegmentCircleCheck(a, b, new Vector2(5f, 3.1f), 3f));
        Assert.Equal(4f, CMath.SegmentCircleCheck(a, b, new Vector2(12f, 0f), 3f), 4);
        Assert.Equal(-1f, CMath.SegmentCircleCheck(a, b, new Vector2(-3f, 1f), 3f));
        Assert.Equal(5f, CMath.SegmentCircleCheck(a, a, new Vector2(1f, 2f), 3f), 4);
        Assert.Equal(-1f, CMath.SegmentCircleCheck(a, a, new Vector2(3f, 1f), 3f));
    }

    // Normalize and the plain interpolation clamp; the three-value one swaps halves at 0.5; periods go and come back.
    [Fact]
    public void MathInterpolations()
    {
        Assert.Equal(0.25f, CMath.Normalize(1f, 4f));
        Assert.Equal(1f, CMath.Normalize(5f, 4f));
        Assert.Equal(0f, CMath.Normalize(-1f, 4f));
        Assert.Equal(7.5f, CMath.Interpolate(0.25f, 10f, 0f));
        Assert.Equal(0f, CMath.Interpolate(2f, 10f, 0f));

        float value;
        Assert.False(CMath.Interpolate(0.25f, 0f, 10f, 30f, out value));
        Assert.Equal(5f, value, 4);
        Assert.True(CMath.Interpolate(0.5f, 0f, 10f, 30f, out value));
        Assert.Equal(10f, value, 4);
        Assert.True(CMath.Interpolate(0.75f, 0f, 10f, 30f, out value));
        Assert.Equal(20f, value, 4);

        float[] times = { 0f, 0.125f, 0.25f, 0.375f, 0.5f, 0.75f, 0.875f };
        float[] values = { 0f, 0.25f, 0.5f, 0.25f, 0f, 0.5f, 0.25f };
        for (int i = 0; i < times.Length; i++)
        {
            Assert.Equal(values[i], CMath.Interpolate(times[i], 0f, 0.5f, 2), 4);
        }
    }

    // A pool hands out its first inactive instance, none while all are in use, and an instance again once deactivated.
    [Fact]
    public void PoolHandsOutInactiveInstances()
    {
        using (Session session = new Session())
        {
            Transform parent = new GameObject("Parent").transform;
            TPool<AActor> pool = new TPool<AActor>();
            pool.Allocate(Resources.Load<Transform>("Game/Object"), parent, Vector3.zero, 2);
            Assert.Equal(2, parent.childCount);

            AActor first = pool.AvailableFind();
            Assert.False(first.ActivatedIs());
            Assert.Same(parent, first.transform.parent);
            first.Activate();
            AActor second = pool.AvailableFind();
            Assert.NotSame(first, second);
            second.Activate();
            Assert.Null(pool.AvailableFind());

            first.Deactivate();
            Assert.Same(first, pool.AvailableFind());
            session.Run("wait 0.1");
            Assert.DoesNotContain("error:", session.Output());
        }
    }
}
