// Stand-in for the NGUI interface library: EventDelegate, a serializable call of a method by name on a
// target behaviour (or of a plain callback), and the helpers that run and fill lists of them.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[System.Serializable]
public class EventDelegate
{
    public delegate void Callback();

    public MonoBehaviour target;
    public string methodName;

    [System.NonSerialized]
    Callback mCallback;

    public EventDelegate()
    {
    }

    public EventDelegate(Callback call)
    {
        Set(call);
    }

    public EventDelegate(MonoBehaviour target, string methodName)
    {
        this.target = target;
        this.methodName = methodName;
    }

    // A callback on a behaviour is kept as target and method name, so a copy of the object calls its own copy.
    void Set(Callback call)
    {
        MonoBehaviour behaviour = (call != null) ? call.Target as MonoBehaviour : null;
        if (behaviour != null)
        {
            target = behaviour;
            methodName = call.Method.Name;
            mCallback = null;
        }
        else
        {
            target = null;
            methodName = null;
            mCallback = call;
        }
    }

    bool Same(Callback call)
    {
        if (mCallback != null)
        {
            return mCallback == call;
        }
        return call != null && (object)target == call.Target && methodName == call.Method.Name;
    }

    public bool Execute()
    {
        if (mCallback != null)
        {
            mCallback();
            return true;
        }
        if (target == null || string.IsNullOrEmpty(methodName))
        {
            return false;
        }
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        for (System.Type type = target.GetType(); type != null; type = type.BaseType)
        {
            MethodInfo method = type.GetMethod(methodName, flags, null, System.Type.EmptyTypes, null);
            if (method != null)
            {
                method.Invoke(target, null);
                return true;
            }
        }
        Debug.LogError("EventDelegate: no method " + methodName + " on " + target.GetType().Name);
        return false;
    }

    public static void Execute(List<EventDelegate> list)
    {
        if (list == null)
        {
            return;
        }
        // By index, as a call may change the list.
        for (int i = 0; i < list.Count; ++i)
        {
            EventDelegate del = list[i];
            if (del != null)
            {
                del.Execute();
            }
        }
    }

    public static EventDelegate Add(List<EventDelegate> list, Callback callback)
    {
        if (list == null || callback == null)
        {
            return null;
        }
        foreach (EventDelegate existing in list)
        {
            if (existing != null && existing.Same(callback))
            {
                return existing;
            }
        }
        EventDelegate del = new EventDelegate(callback);
        list.Add(del);
        return del;
    }
}
