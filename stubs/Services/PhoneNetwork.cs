// Stand-in for the phone's network as the outside services' answers cross it: the service stand-ins post their
// answers here and a hidden engine object delivers each about half a second of game time later, as a phone on a
// network answers. The player's `offline` and `online` set Online: a request made while offline is answered with
// its failure. The pump's destruction (an engine reset, i.e. a new app start) starts a new session, which drops
// pending answers, gives every service fresh state and is online.
using System;
using System.Collections.Generic;
using UnityEngine;

public sealed class PhoneNetwork : MonoBehaviour
{
    private const double ANSWER_DELAY = 0.5;

    private struct Answer
    {
        public double time;
        public Action action;
    }

    private static readonly Queue<Answer> s_answers = new Queue<Answer>();
    private static PhoneNetwork s_pump;
    private static int s_session;
    private static bool s_offline;

    // The current session number; a new one begins once the engine has destroyed the pump of the last one.
    internal static int Session
    {
        get
        {
            if (s_pump == null)
            {
                if (!ReferenceEquals(s_pump, null))
                {
                    s_session++;
                    s_answers.Clear();
                    s_offline = false;
                }
                GameObject host = new GameObject("ServicesAnswers");
                DontDestroyOnLoad(host);
                s_pump = host.AddComponent<PhoneNetwork>();
            }
            return s_session;
        }
    }

    public static bool Online
    {
        get
        {
            _ = Session;
            return !s_offline;
        }
        set
        {
            _ = Session;
            s_offline = !value;
        }
    }

    // A service's state for the current session: made anew when a new session begins.
    internal static T StateGet<T>(ref T a_state) where T : SessionState, new()
    {
        int session = Session;
        if (a_state == null || a_state.session != session)
        {
            a_state = new T { session = session };
        }
        return a_state;
    }

    // Posts the answer to a request made now: a_failure, when given, instead while offline.
    internal static void Post(Action a_action, Action a_failure = null)
    {
        s_answers.Enqueue(new Answer { time = EngineHost.TimeGet() + ANSWER_DELAY, action = Online || a_failure == null ? a_action : a_failure });
    }

    // Delivers, in order, the answers whose time has come; answers posted meanwhile wait for a later frame.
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
