// Stand-in for the engine's base object, part of the headless engine stand-in: null-equality of destroyed
// objects, instantiation by deep clone, destruction, persistence across scene loads and lookup by type.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        internal readonly int m_generation = EngineHost.s_generation;
        internal bool m_destroyed;

        public virtual string name { get; set; }

        internal bool Alive => !m_destroyed && m_generation == EngineHost.s_generation;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || !a.Alive;
            bool bNull = b is null || !b.Alive;
            return aNull || bNull ? aNull == bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object target)
        {
            return target != null;
        }

        public static Object Instantiate(Object original)
        {
            return Cloner.Instantiate(original, false, default);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Cloner.Instantiate(original, true, position);
        }

        public static void Destroy(Object target)
        {
            if (target != null)
            {
                EngineHost.DestroyLater(target);
            }
        }

        public static void DestroyImmediate(Object target)
        {
            if (target == null)
            {
                return;
            }
            if (target is GameObject gameObject)
            {
                gameObject.DestroyNow();
            }
            else if (target is Transform transform)
            {
                EngineHost.Print("error: a Transform cannot be destroyed, destroy its GameObject (" + transform.name + ")");
            }
            else if (target is Component component)
            {
                component.Retire(component.gameObject.activeInHierarchy);
                component.m_destroyed = true;
                component.gameObject.m_components.Remove(component);
            }
            else
            {
                target.m_destroyed = true;
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            Transform transform = (target as GameObject)?.transform ?? (target as Component)?.transform;
            if (transform is null)
            {
                return;
            }
            while (!(transform.parent is null))
            {
                transform = transform.parent;
            }
            transform.gameObject.m_kept = true;
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (GameObject gameObject in EngineHost.s_objects)
            {
                if (!gameObject.Alive || !gameObject.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(gameObject))
                {
                    found.Add(gameObject);
                }
                found.AddRange(gameObject.m_components.FindAll(component => type.IsInstanceOfType(component)));
            }
            Array result = Array.CreateInstance(type, found.Count);
            for (int i = 0; i < found.Count; i++)
            {
                result.SetValue(found[i], i);
            }
            return (Object[])result;
        }
    }

    // Deep clone of a GameObject hierarchy: references into the original are remapped to the clone.
    sealed class Cloner
    {
        static readonly HashSet<string> s_standIns = new HashSet<string> { "UnityEngine", "NGUI", "Services" };

        readonly Dictionary<object, object> m_map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
        readonly List<Component> m_sources = new List<Component>();

        internal static Object Instantiate(Object original, bool placed, Vector3 position)
        {
            if (original == null)
            {
                throw new ArgumentException("The object to instantiate is null.");
            }
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source is null)
            {
                throw new ArgumentException("Only a GameObject or a Component can be instantiated: " + original.GetType().Name);
            }
            var cloner = new Cloner();
            GameObject root = cloner.Structure(source, null);
            root.name = source.name + "(Clone)";
            foreach (Component component in cloner.m_sources)
            {
                cloner.FieldsCopy(component, cloner.m_map[component], typeof(Component));
            }
            if (placed)
            {
                root.transform.localPosition = position;
                root.transform.eulerAngles = Vector3.zero;
            }
            root.Register();
            return (Object)cloner.m_map[original];
        }

        GameObject Structure(GameObject source, GameObject parent)
        {
            var clone = new GameObject(source.name, false);
            clone.m_activeSelf = source.m_activeSelf;
            m_map[source] = clone;
            m_map[source.transform] = clone.transform;
            m_sources.Add(source.transform);
            if (!(parent is null))
            {
                clone.transform.ChildAttach(parent.transform);
            }
            foreach (Component component in source.m_components)
            {
                if (!(component is Transform))
                {
                    var copy = (Component)Activator.CreateInstance(component.GetType(), true);
                    clone.ComponentAttach(copy);
                    m_map[component] = copy;
                    m_sources.Add(component);
                }
            }
            foreach (Transform child in source.transform.m_children)
            {
                Structure(child.gameObject, clone);
            }
            return clone;
        }

        void FieldsCopy(object source, object target, Type stop)
        {
            const BindingFlags flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            for (Type level = source.GetType(); level != stop && level != typeof(object); level = level.BaseType)
            {
                bool all = s_standIns.Contains(level.Assembly.GetName().Name);
                foreach (FieldInfo field in level.GetFields(flags))
                {
                    if ((all || field.IsPublic) && !field.IsDefined(typeof(NonSerializedAttribute), false))
                    {
                        field.SetValue(target, Copy(field.GetValue(source)));
                    }
                }
            }
        }

        object Copy(object value)
        {
            if (value == null || value is string || value is Type || value.GetType().IsValueType)
            {
                return value;
            }
            if (m_map.TryGetValue(value, out object mapped))
            {
                return mapped;
            }
            if (value is Material material)
            {
                return new Material(material);
            }
            if (value is Object)
            {
                return value;
            }
            if (value is Delegate)
            {
                return null;
            }
            Type type = value.GetType();
            if (value is Array array && array.Rank == 1)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                m_map[value] = copy;
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(Copy(array.GetValue(i)), i);
                }
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(type);
                m_map[value] = copy;
                foreach (object element in (IList)value)
                {
                    copy.Add(Copy(element));
                }
                return copy;
            }
            if (type.Assembly == typeof(object).Assembly)
            {
                return value;
            }
            object instance = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                ? Activator.CreateInstance(type, true)
                : RuntimeHelpers.GetUninitializedObject(type);
            m_map[value] = instance;
            FieldsCopy(value, instance, typeof(object));
            return instance;
        }
    }
}
