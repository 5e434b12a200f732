// Stand-in for the engine's prefab assets, part of the headless engine stand-in: builds a prefab (a
// GameObject hierarchy outside the scene, never awoken) from a layout file. One object a line, two
// spaces of indentation a level, segments "Name | Type key=value ... | Type ...".
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Builds a GameObject hierarchy from layout text. Build reads one line at a time, uses each
    /// line's indentation to attach the new object under the last object one level up, and adds the
    /// components named in its segments. Every key=value becomes a deferred setting that runs only
    /// once the whole tree exists, so a "/path" reference resolves even when it names an object
    /// declared on a later line. Failures throw InvalidDataException prefixed with the source name
    /// and line number.
    /// </summary>
    internal static class Layout
    {
        const BindingFlags Members = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static Dictionary<string, Type> s_types;

        internal static GameObject Build(string text, string source)
        {
            var path = new List<GameObject>();
            var settings = new List<Action<GameObject>>();
            string[] lines = text.Replace("\r", "").Split('\n');
            for (int n = 0; n < lines.Length; n++)
            {
                string body = lines[n].TrimStart(' ');
                if (body.Trim().Length == 0 || body[0] == '#')
                {
                    continue;
                }
                string where = source + ":" + (n + 1);
                int indent = lines[n].Length - body.Length;
                // Each level is two spaces and may be at most one deeper than the current path. A
                // second line at indent zero would start a second root, so it is rejected.
                if (indent % 2 != 0 || indent / 2 > path.Count || (indent == 0 && path.Count > 0))
                {
                    throw Error(where, "bad indentation (two spaces a level, one root)");
                }
                List<string> segments = Split(body.TrimEnd(), where);
                var gameObject = new GameObject(segments[0].Trim(), true);
                path.RemoveRange(indent / 2, path.Count - indent / 2);
                if (path.Count > 0)
                {
                    gameObject.transform.ChildAttach(path[path.Count - 1].transform);
                }
                path.Add(gameObject);
                for (int s = 1; s < segments.Count; s++)
                {
                    Segment(gameObject, segments[s], settings, where);
                }
            }
            if (path.Count == 0)
            {
                throw Error(source, "empty layout");
            }
            settings.ForEach(setting => setting(path[0]));
            return path[0];
        }

        static void Segment(GameObject gameObject, string segment, List<Action<GameObject>> settings, string where)
        {
            List<string> tokens = Tokens(segment, where);
            object target = tokens[0] == "GameObject" ? gameObject
                : tokens[0] == "Transform" ? gameObject.transform
                : (object)gameObject.AddComponent(TypeFind(tokens[0], where));
            for (int i = 1; i < tokens.Count; i++)
            {
                int equals = tokens[i].IndexOf('=');
                if (equals <= 0)
                {
                    throw Error(where, "expected key=value, got " + tokens[i]);
                }
                string key = tokens[i].Substring(0, equals);
                string value = tokens[i].Substring(equals + 1);
                settings.Add(root => Assign(target, key, value, gameObject, root, where));
            }
        }

        static void Assign(object target, string key, string value, GameObject gameObject, GameObject root, string where)
        {
            if (target is GameObject)
            {
                if (key != "active")
                {
                    throw Error(where, "GameObject takes only active=, not " + key);
                }
                gameObject.SetActive(bool.Parse(value));
                return;
            }
            MemberInfo member = MemberFind(target.GetType(), key)
                ?? throw Error(where, target.GetType().Name + " has no field or settable property " + key);
            Type type = member is PropertyInfo property ? property.PropertyType : ((FieldInfo)member).FieldType;
            try
            {
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) && type.GetGenericArguments()[0].Name == "EventDelegate")
                {
                    var list = (IList)(Get(member, target) ?? Activator.CreateInstance(type));
                    list.Add(EventDelegateCreate(type.GetGenericArguments()[0], value, gameObject, where));
                    Set(member, target, list);
                }
                else
                {
                    Set(member, target, Parse(value, type, gameObject, root, where));
                }
            }
            catch (Exception exception) when (!(exception is InvalidDataException))
            {
                throw Error(where, key + "=" + value + ": " + exception.Message);
            }
        }

        static object Parse(string value, Type type, GameObject gameObject, GameObject root, string where)
        {
            CultureInfo invariant = CultureInfo.InvariantCulture;
            if (type == typeof(string))
            {
                return value;
            }
            if (type == typeof(int) || type == typeof(float) || type == typeof(bool))
            {
                return Convert.ChangeType(value, type, invariant);
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, value);
            }
            if (type == typeof(Vector3))
            {
                float[] v = Floats(value, 3, 3, where);
                return new Vector3(v[0], v[1], v[2]);
            }
            if (type == typeof(Vector2))
            {
                float[] v = Floats(value, 2, 2, where);
                return new Vector2(v[0], v[1]);
            }
            if (type == typeof(Color))
            {
                if (value.StartsWith("#"))
                {
                    uint rgba = uint.Parse(value.Substring(1), NumberStyles.HexNumber, invariant);
                    // Six hex digits get an opaque alpha. For example, #ff8000 becomes 0xff8000ff,
                    // giving r 1, g about 0.5, b 0 and a 1.
                    rgba = value.Length == 7 ? rgba << 8 | 0xff : rgba;
                    return new Color((rgba >> 24) / 255f, (rgba >> 16 & 0xff) / 255f, (rgba >> 8 & 0xff) / 255f, (rgba & 0xff) / 255f);
                }
                float[] c = Floats(value, 3, 4, where);
                return new Color(c[0], c[1], c[2], c.Length > 3 ? c[3] : 1f);
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                return Reference(value, type, root, where);
            }
            if (type.Name == "EventDelegate")
            {
                return EventDelegateCreate(type, value, gameObject, where);
            }
            throw Error(where, "cannot set a value of type " + type.Name);
        }

        // "/path/in/prefab" (from the root) or "res:Path/In/Resources", as the member's type.
        static Object Reference(string value, Type type, GameObject root, string where)
        {
            Object found = null;
            if (value.StartsWith("res:"))
            {
                found = Resources.Load(value.Substring(4), type);
            }
            else if (value.StartsWith("/"))
            {
                // The path is relative to the root and given to Transform.Find without its leading
                // slash. A "/" on its own names the root itself.
                Transform transform = value == "/" ? root.transform : root.transform.Find(value.Substring(1));
                found = transform is null ? null
                    : typeof(Component).IsAssignableFrom(type) ? transform.GetComponent(type)
                    : type.IsInstanceOfType(transform.gameObject) ? transform.gameObject
                    : null;
            }
            return found ?? throw Error(where, "no " + type.Name + " at " + value);
        }

        // The target is the first behaviour from the parent up to the root with a public method of that name.
        static object EventDelegateCreate(Type type, string method, GameObject gameObject, string where)
        {
            for (Transform transform = gameObject.transform.parent; !(transform is null); transform = transform.parent)
            {
                foreach (Component component in transform.gameObject.m_components)
                {
                    if (component is MonoBehaviour target
                        && target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public, null, Type.EmptyTypes, null) != null)
                    {
                        return Activator.CreateInstance(type, target, method);
                    }
                }
            }
            throw Error(where, "no behaviour above " + gameObject.name + " has a public method " + method + "()");
        }

        static MemberInfo MemberFind(Type type, string name)
        {
            for (; type != null; type = type.BaseType)
            {
                PropertyInfo property = type.GetProperty(name, Members);
                if (property != null && property.CanWrite && property.GetIndexParameters().Length == 0)
                {
                    return property;
                }
                FieldInfo field = type.GetField(name, Members);
                if (field != null)
                {
                    return field;
                }
            }
            return null;
        }

        static object Get(MemberInfo member, object target)
        {
            return member is PropertyInfo property ? property.GetValue(target) : ((FieldInfo)member).GetValue(target);
        }

        static void Set(MemberInfo member, object target, object value)
        {
            if (member is PropertyInfo property)
            {
                property.SetValue(target, value);
            }
            else
            {
                ((FieldInfo)member).SetValue(target, value);
            }
        }

        static float[] Floats(string value, int min, int max, string where)
        {
            string[] parts = value.Split(',');
            if (parts.Length < min || parts.Length > max)
            {
                throw Error(where, "expected " + min + (max > min ? " or " + max : "") + " numbers: " + value);
            }
            return Array.ConvertAll(parts, part => float.Parse(part, CultureInfo.InvariantCulture));
        }

        static Type TypeFind(string name, string where)
        {
            // The table is rebuilt whenever a name is missing, so a type from a newly loaded
            // assembly can still be found. When two types share a name, the first one seen wins.
            if (s_types == null || !s_types.ContainsKey(name))
            {
                AssembliesLoad();
                s_types = new Dictionary<string, Type>();
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    foreach (Type type in TypesGet(assembly))
                    {
                        if (type != null && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !type.IsGenericTypeDefinition)
                        {
                            s_types.TryAdd(type.Name, type);
                        }
                    }
                }
            }
            return s_types.TryGetValue(name, out Type found) ? found : throw Error(where, "unknown component type " + name);
        }

        static Type[] TypesGet(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException exception)
            {
                return exception.Types;
            }
        }

        // Loads the assemblies that the loaded ones reference, so that every component type can be found.
        static void AssembliesLoad()
        {
            var pending = new Queue<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
            var seen = new HashSet<string>();
            foreach (Assembly assembly in pending)
            {
                seen.Add(assembly.GetName().Name);
            }
            while (pending.Count > 0)
            {
                foreach (AssemblyName reference in pending.Dequeue().GetReferencedAssemblies())
                {
                    if (seen.Add(reference.Name))
                    {
                        try
                        {
                            pending.Enqueue(Assembly.Load(reference));
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
        }

        // Splits a line on " | " outside quotes.
        static List<string> Split(string body, string where)
        {
            var segments = new List<string>();
            bool quoted = false;
            int start = 0;
            for (int i = 0; i < body.Length; i++)
            {
                // A quote preceded by a backslash does not toggle quoting, which keeps the escaped
                // quotes that Tokens later decodes inside their segment.
                if (body[i] == '"' && (i == 0 || body[i - 1] != '\\'))
                {
                    quoted = !quoted;
                }
                else if (!quoted && string.CompareOrdinal(body, i, " | ", 0, 3) == 0)
                {
                    segments.Add(body.Substring(start, i - start));
                    start = i + 3;
                    i += 2;
                }
            }
            if (quoted)
            {
                throw Error(where, "unclosed quote");
            }
            segments.Add(body.Substring(start));
            return segments;
        }

        // Splits a segment on spaces outside quotes, removing the quotes (\" \\ and \n escape inside them).
        static List<string> Tokens(string segment, string where)
        {
            var tokens = new List<string>();
            var token = new StringBuilder();
            bool quoted = false, any = false;
            for (int i = 0; i < segment.Length; i++)
            {
                char c = segment[i];
                if (quoted && c == '\\' && i + 1 < segment.Length)
                {
                    char next = segment[++i];
                    token.Append(next == 'n' ? '\n' : next);
                }
                else if (c == '"')
                {
                    quoted = !quoted;
                    any = true;
                }
                else if (c == ' ' && !quoted)
                {
                    if (any)
                    {
                        tokens.Add(token.ToString());
                    }
                    token.Clear();
                    any = false;
                }
                else
                {
                    token.Append(c);
                    any = true;
                }
            }
            if (any)
            {
                tokens.Add(token.ToString());
            }
            if (tokens.Count == 0)
            {
                throw Error(where, "empty segment");
            }
            return tokens;
        }

        static InvalidDataException Error(string where, string message)
        {
            return new InvalidDataException(where + ": " + message);
        }
    }
}
