// Stand-in for the engine's components and behaviours, part of the headless engine stand-in: component
// lookup, enabling, and coroutines waiting on frames or on game time.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_gameObject;
        internal bool m_awoken;
        bool m_retired;

        public GameObject gameObject => m_gameObject;

        public Transform transform => m_gameObject.transform;

        public Renderer renderer => GetComponent<Renderer>();

        public override string name
        {
            get => m_gameObject.name;
            set => m_gameObject.name = value;
        }

        public T GetComponent<T>() where T : Component
        {
            return m_gameObject.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return m_gameObject.GetComponent(type);
        }

        public T GetComponentInChildren<T>() where T : Component
        {
            T[] found = GetComponentsInChildren<T>(false);
            return found.Length > 0 ? found[0] : null;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component
        {
            var found = new List<T>();
            Collect(transform, includeInactive, found);
            return found.ToArray();
        }

        // Sends OnDisable and OnDestroy once, before the component is marked destroyed.
        internal void Retire(bool active)
        {
            if (!Alive || m_retired)
            {
                return;
            }
            m_retired = true;
            if (active && m_awoken && this is Behaviour behaviour && behaviour.enabled)
            {
                EngineHost.Send(this, "OnDisable");
            }
            if (m_awoken)
            {
                EngineHost.Send(this, "OnDestroy");
            }
        }

        static void Collect<T>(Transform transform, bool includeInactive, List<T> found) where T : Component
        {
            if (!includeInactive && !transform.gameObject.activeInHierarchy)
            {
                return;
            }
            foreach (Component component in transform.gameObject.m_components)
            {
                if (component is T typed)
                {
                    found.Add(typed);
                }
            }
            foreach (Transform child in transform.m_children)
            {
                Collect(child, includeInactive, found);
            }
        }
    }

    public class Behaviour : Component
    {
        bool m_enabled = true;
        [NonSerialized] internal bool m_startSent;

        public bool enabled
        {
            get => m_enabled;
            set
            {
                if (m_enabled == value)
                {
                    return;
                }
                m_enabled = value;
                if (m_awoken && Alive && gameObject.activeInHierarchy)
                {
                    EngineHost.Send(this, value ? "OnEnable" : "OnDisable");
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal readonly List<Coroutine> m_coroutines = new List<Coroutine>();

        /// <summary>
        /// Starts the routine even when the object is inactive, unlike the engine, which refuses to
        /// start a coroutine on an inactive object and logs an error instead.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine(routine);
            if (!coroutine.m_done)
            {
                m_coroutines.Add(coroutine);
            }
            return coroutine;
        }

        internal void CoroutinesStep()
        {
            for (int i = 0; i < m_coroutines.Count && Alive && gameObject.activeInHierarchy; i++)
            {
                m_coroutines[i].Step();
            }
            m_coroutines.RemoveAll(coroutine => coroutine.m_done);
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_seconds;

        public WaitForSeconds(float seconds)
        {
            m_seconds = seconds;
        }
    }

    // Runs to its first yield when started, then resumes once a frame when what it waits for is over.
    public sealed class Coroutine : YieldInstruction
    {
        readonly IEnumerator m_routine;
        object m_waitingFor;
        double m_resumeTime;
        long m_frame;
        internal bool m_done;

        internal Coroutine(IEnumerator routine)
        {
            m_routine = routine;
            Advance();
        }

        internal void Step()
        {
            bool ready = m_waitingFor is WaitForSeconds ? EngineHost.TimeGet() >= m_resumeTime - 1e-6
                : m_waitingFor is Coroutine other ? other.m_done
                : true;
            if (!m_done && ready && m_frame != EngineHost.s_frames)
            {
                Advance();
            }
        }

        void Advance()
        {
            m_frame = EngineHost.s_frames;
            try
            {
                m_done = !m_routine.MoveNext();
            }
            catch (Exception exception)
            {
                m_done = true;
                EngineHost.Report(exception);
            }
            m_waitingFor = m_done ? null : m_routine.Current;
            if (m_waitingFor is WaitForSeconds wait)
            {
                m_resumeTime = EngineHost.TimeGet() + wait.m_seconds;
            }
        }
    }
}
