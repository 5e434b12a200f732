// Stand-in for the engine's GameObject, part of the headless engine stand-in: components, activation
// (Awake, OnEnable, OnDisable), destruction (OnDestroy), messages and lookup of a root object by name.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_activeSelf = true;
        internal bool m_kept;
        readonly bool m_prefab;
        readonly Transform m_transform;
        bool m_dying;

        public GameObject(string name) : this(name, false)
        {
            EngineHost.s_objects.Add(this);
        }

        internal GameObject(string name, bool prefab)
        {
            this.name = name;
            m_prefab = prefab;
            m_transform = new Transform();
            ComponentAttach(m_transform);
        }

        public Transform transform => m_transform;

        public bool activeSelf => m_activeSelf;

        public bool activeInHierarchy => m_activeSelf && (m_transform.parent is null || m_transform.parent.gameObject.activeInHierarchy);

        internal bool Live => Alive && !m_prefab;

        /// <summary>
        /// Only active root objects are searched here, unlike the engine, whose Find also matches
        /// active children and accepts a path with slashes.
        /// </summary>
        public static GameObject Find(string name)
        {
            return EngineHost.s_objects.Find(gameObject =>
                gameObject.Alive && gameObject.m_activeSelf && gameObject.transform.parent is null && gameObject.name == name);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            var component = (Component)Activator.CreateInstance(componentType, true);
            ComponentAttach(component);
            if (Live)
            {
                if (component is Behaviour behaviour)
                {
                    EngineHost.s_behaviours.Add(behaviour);
                }
                if (activeInHierarchy)
                {
                    Wake(component);
                }
            }
            return component;
        }

        public T GetComponent<T>() where T : Component
        {
            return (T)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            return m_components.Find(component => type.IsInstanceOfType(component));
        }

        public void SetActive(bool value)
        {
            if (m_activeSelf == value)
            {
                return;
            }
            bool was = activeInHierarchy;
            m_activeSelf = value;
            if (Live)
            {
                Reactivate(was);
            }
        }

        /// <summary>
        /// A message that no component receives is dropped without a word, unlike the engine, whose
        /// SendMessage logs an error by default when there is no receiver.
        /// </summary>
        public void SendMessage(string methodName)
        {
            foreach (Component component in m_components.ToArray())
            {
                EngineHost.Send(component, methodName);
            }
        }

        public void SendMessage(string methodName, object value)
        {
            foreach (Component component in m_components.ToArray())
            {
                EngineHost.Send(component, methodName, value);
            }
        }

        internal void ComponentAttach(Component component)
        {
            component.m_gameObject = this;
            m_components.Add(component);
        }

        // Adds a freshly built (cloned) hierarchy to the scene, then wakes what is active in it.
        internal void Register()
        {
            RegisterTree();
            if (activeInHierarchy)
            {
                Activate();
            }
        }

        void RegisterTree()
        {
            EngineHost.s_objects.Add(this);
            foreach (Component component in m_components)
            {
                if (component is Behaviour behaviour)
                {
                    EngineHost.s_behaviours.Add(behaviour);
                }
            }
            foreach (Transform child in m_transform.m_children)
            {
                child.gameObject.RegisterTree();
            }
        }

        // Called after activeSelf or the parent changed, with the former activeInHierarchy.
        internal void Reactivate(bool was)
        {
            bool now = activeInHierarchy;
            if (!was && now)
            {
                Activate();
            }
            else if (was && !now)
            {
                Deactivate();
            }
        }

        void Activate()
        {
            foreach (Component component in m_components.ToArray())
            {
                if (!Alive || !activeInHierarchy)
                {
                    return;
                }
                Wake(component);
            }
            foreach (Transform child in m_transform.m_children.ToArray())
            {
                if (child.gameObject.m_activeSelf && activeInHierarchy)
                {
                    child.gameObject.Activate();
                }
            }
        }

        void Wake(Component component)
        {
            if (!component.m_awoken)
            {
                component.m_awoken = true;
                EngineHost.Send(component, "Awake");
            }
            if (component is Behaviour behaviour && behaviour.enabled && behaviour.Alive && activeInHierarchy)
            {
                EngineHost.Send(behaviour, "OnEnable");
            }
        }

        void Deactivate()
        {
            foreach (Component component in m_components.ToArray())
            {
                if (component is Behaviour behaviour && behaviour.enabled && behaviour.m_awoken && behaviour.Alive)
                {
                    EngineHost.Send(behaviour, "OnDisable");
                }
                (component as MonoBehaviour)?.m_coroutines.Clear();
            }
            foreach (Transform child in m_transform.m_children.ToArray())
            {
                if (child.gameObject.m_activeSelf)
                {
                    child.gameObject.Deactivate();
                }
            }
        }

        internal void DestroyNow()
        {
            if (!Alive || m_dying)
            {
                return;
            }
            var hierarchy = new List<GameObject>();
            Collect(hierarchy);
            hierarchy.ForEach(gameObject => gameObject.m_dying = true);
            foreach (GameObject gameObject in hierarchy)
            {
                bool active = gameObject.activeInHierarchy;
                foreach (Component component in gameObject.m_components.ToArray())
                {
                    component.Retire(active);
                }
            }
            foreach (GameObject gameObject in hierarchy)
            {
                gameObject.m_destroyed = true;
                gameObject.m_components.ForEach(component => component.m_destroyed = true);
            }
            m_transform.parent?.m_children.Remove(m_transform);
        }

        void Collect(List<GameObject> hierarchy)
        {
            hierarchy.Add(this);
            foreach (Transform child in m_transform.m_children)
            {
                child.gameObject.Collect(hierarchy);
            }
        }
    }
}
