// Stand-in for the asynchronous answers of the phone's SDKs and plug-ins: the outside-service stand-ins post their
// answers here and a hidden engine object delivers them on the next frame. Its destruction (an engine reset, i.e. a
// new app start) starts a new session, which drops pending answers and gives every service fresh state.
using System;
using System.Collections.Generic;
using UnityEngine;

internal sealed class NextFrame : MonoBehaviour
{
    private struct Answer
    {
        public double time;
        public Action action;
    }

    private static readonly Queue<Answer> s_answers = new Queue<Answer>();
    private static NextFrame s_pump;
    private static int s_session;

    // The current session number; a new one begins once the engine has destroyed the pump of the last one.
    public static int Session
    {
        get
        {
            if (s_pump == null)
            {
                if (!ReferenceEquals(s_pump, null))
                {
                    s_session++;
                    s_answers.Clear();
                }
                GameObject host = new GameObject("ServicesAnswers");
                DontDestroyOnLoad(host);
                s_pump = host.AddComponent<NextFrame>();
            }
            return s_session;
        }
    }

    // A service's state for the current session: made anew when a new session begins.
    public static T StateGet<T>(ref T a_state) where T : SessionState, new()
    {
        int session = Session;
        if (a_state == null || a_state.session != session)
        {
            a_state = new T { session = session };
        }
        return a_state;
    }

    public static void Post(Action a_action)
    {
        _ = Session;
        s_answers.Enqueue(new Answer { time = EngineHost.TimeGet(), action = a_action });
    }

    // Delivers, in order, what was posted before this frame; answers posted meanwhile wait for the next one.
    private void Update()
    {
        double now = EngineHost.TimeGet();
        while (this == s_pump && s_answers.Count > 0 && s_answers.Peek().time < now)
        {
            s_answers.Dequeue().action();
        }
    }
}

internal class SessionState
{
    public int session;
}
