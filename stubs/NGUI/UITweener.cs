// Stand-in for the NGUI interface library: UITweener, the base of the tweens; moves a value from
// its start to its target over the duration (on game time), then disables itself.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public enum Method
    {
        Linear,
        EaseIn,
        EaseOut,
        EaseInOut,
    }

    public Method method = Method.Linear;
    public float duration = 1f;

    float mFactor;

    protected void Update()
    {
        mFactor = (duration > 0f) ? mFactor + Time.deltaTime / duration : 1f;
        if (mFactor >= 1f)
        {
            mFactor = 1f;
            Sample(1f);
            enabled = false;
        }
        else
        {
            Sample(mFactor);
        }
    }

    protected void Sample(float factor)
    {
        float val = System.Math.Clamp(factor, 0f, 1f);
        const float pi = System.MathF.PI;
        switch (method)
        {
            case Method.EaseIn: val = 1f - System.MathF.Sin(0.5f * pi * (1f - val)); break;
            case Method.EaseOut: val = System.MathF.Sin(0.5f * pi * val); break;
            case Method.EaseInOut: val = val - System.MathF.Sin(val * 2f * pi) / (2f * pi); break;
        }
        OnUpdate(val);
    }

    protected abstract void OnUpdate(float factor);

    protected static T Begin<T>(GameObject go, float duration) where T : UITweener
    {
        T comp = go.GetComponent<T>();
        if (comp == null)
        {
            comp = go.AddComponent<T>();
        }
        comp.mFactor = 0f;
        comp.duration = duration;
        comp.enabled = true;
        return comp;
    }
}
