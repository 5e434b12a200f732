// Stand-in for the engine's player loop, part of the headless engine stand-in: the host's entry points
// (reset, scenes, frames, pause and quit), the registry of live objects and the message dispatch.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        /// <summary>
        /// Game time advances by exactly this step each frame and FixedUpdate runs once a frame,
        /// unlike the engine, which follows real elapsed time and runs FixedUpdate as often as its
        /// fixed step fits into it.
        /// </summary>
        internal const float FrameDuration = 0.02f;

        public static TextWriter Output = Console.Out;
        public static bool Verbose;
        public static bool QuitRequested { get; private set; }

        internal static int s_generation;
        internal static long s_frames;
        internal static readonly List<GameObject> s_objects = new List<GameObject>();
        internal static readonly List<Behaviour> s_behaviours = new List<Behaviour>();
        static readonly List<Object> s_destroysPending = new List<Object>();
        static readonly Dictionary<string, Action> s_scenes = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string, Type), MethodInfo> s_methods = new Dictionary<(Type, string, Type), MethodInfo>();
        static string s_levelPending;
        static string s_resourcesRoot;

        public static void Print(string line)
        {
            Output.WriteLine(line);
        }

        public static void Reset(string dataPath, int screenWidth, int screenHeight, int seed)
        {
            s_generation++;
            s_frames = 0;
            s_objects.Clear();
            s_behaviours.Clear();
            s_destroysPending.Clear();
            s_scenes.Clear();
            s_levelPending = null;
            s_resourcesRoot = null;
            QuitRequested = false;
            Resources.CacheClear();
            Input.Clear();
            Application.persistentDataPath = dataPath;
            Screen.width = screenWidth;
            Screen.height = screenHeight;
            Random.seed = seed;
        }

        public static void SceneRegister(string name, Action build)
        {
            s_scenes[name] = build;
        }

        public static void SceneLoad(string name)
        {
            if (!s_scenes.TryGetValue(name, out Action build))
            {
                throw new InvalidOperationException("scene not registered: " + name);
            }
            foreach (GameObject gameObject in s_objects.ToArray())
            {
                if (gameObject.Alive && gameObject.transform.parent is null && !gameObject.m_kept)
                {
                    gameObject.DestroyNow();
                }
            }
            build();
        }

        public static void Frame()
        {
            s_frames++;
            Input.FrameBegin();
            for (int i = 0; i < s_behaviours.Count; i++)
            {
                Behaviour behaviour = s_behaviours[i];
                if (!behaviour.m_startSent && Runs(behaviour))
                {
                    behaviour.m_startSent = true;
                    Send(behaviour, "Start");
                }
            }
            Phase("FixedUpdate");
            Phase("Update");
            for (int i = 0; i < s_behaviours.Count; i++)
            {
                if (s_behaviours[i] is MonoBehaviour behaviour && behaviour.Alive && behaviour.gameObject.activeInHierarchy)
                {
                    behaviour.CoroutinesStep();
                }
            }
            Phase("LateUpdate");
            while (s_destroysPending.Count > 0)
            {
                Object[] destroys = s_destroysPending.ToArray();
                s_destroysPending.Clear();
                foreach (Object target in destroys)
                {
                    Object.DestroyImmediate(target);
                }
            }
            if (s_levelPending != null)
            {
                string level = s_levelPending;
                s_levelPending = null;
                SceneLoad(level);
            }
            Input.FrameEnd();
            s_behaviours.RemoveAll(behaviour => !behaviour.Alive);
            s_objects.RemoveAll(gameObject => !gameObject.Alive);
        }

        public static void ApplicationPause(bool paused)
        {
            Broadcast("OnApplicationPause", paused);
        }

        public static void ApplicationQuit()
        {
            Broadcast("OnApplicationQuit");
        }

        public static IEnumerable<GameObject> SceneObjects()
        {
            return s_objects.FindAll(gameObject => gameObject.Alive);
        }

        public static string ResourcesRoot
        {
            get
            {
                if (s_resourcesRoot == null)
                {
                    s_resourcesRoot = ResourcesFind(Environment.CurrentDirectory) ?? ResourcesFind(AppContext.BaseDirectory);
                }
                return s_resourcesRoot;
            }
        }

        public static double TimeGet()
        {
            return s_frames * (double)FrameDuration;
        }

        internal static void QuitRequest()
        {
            if (!QuitRequested)
            {
                ApplicationQuit();
                QuitRequested = true;
            }
        }

        internal static void LevelRequest(string name)
        {
            s_levelPending = name;
        }

        internal static void DestroyLater(Object target)
        {
            s_destroysPending.Add(target);
        }

        internal static bool Send(Component target, string message, params object[] args)
        {
            MethodInfo method = MethodFind(target.GetType(), message, args.Length == 1 ? (args[0] == null ? typeof(object) : args[0].GetType()) : null);
            if (method == null && args.Length == 1)
            {
                method = MethodFind(target.GetType(), message, null);
                args = Array.Empty<object>();
            }
            if (method == null)
            {
                return false;
            }
            try
            {
                method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
            catch (Exception exception)
            {
                Report(exception);
            }
            return true;
        }

        internal static void Report(Exception exception)
        {
            Print("error: " + exception.GetType().Name + ": " + exception.Message);
            if (Verbose)
            {
                Print(exception.StackTrace);
            }
        }

        static bool Runs(Behaviour behaviour)
        {
            return behaviour.Alive && behaviour.enabled && behaviour.gameObject.activeInHierarchy;
        }

        static void Phase(string message)
        {
            for (int i = 0; i < s_behaviours.Count; i++)
            {
                Behaviour behaviour = s_behaviours[i];
                if (behaviour.m_startSent && Runs(behaviour))
                {
                    Send(behaviour, message);
                }
            }
        }

        static void Broadcast(string message, params object[] args)
        {
            foreach (Behaviour behaviour in s_behaviours.ToArray())
            {
                if (behaviour.Alive && behaviour.m_awoken && behaviour.gameObject.activeInHierarchy)
                {
                    Send(behaviour, message, args);
                }
            }
        }

        // argument: the type of the one argument, or null for none
        static MethodInfo MethodFind(Type type, string name, Type argument)
        {
            var key = (type, name, argument);
            if (s_methods.TryGetValue(key, out MethodInfo found))
            {
                return found;
            }
            const BindingFlags flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            for (Type level = type; found == null && level != typeof(Component); level = level.BaseType)
            {
                found = Array.Find(level.GetMethods(flags),
                    method => method.Name == name && !method.IsGenericMethodDefinition && ParametersFit(method.GetParameters(), argument));
            }
            s_methods[key] = found;
            return found;
        }

        static bool ParametersFit(ParameterInfo[] parameters, Type argument)
        {
            if (argument == null)
            {
                return parameters.Length == 0;
            }
            return parameters.Length == 1 && (argument == typeof(object) ? !parameters[0].ParameterType.IsValueType : parameters[0].ParameterType.IsAssignableFrom(argument));
        }

        static string ResourcesFind(string start)
        {
            for (DirectoryInfo directory = new DirectoryInfo(start); directory != null; directory = directory.Parent)
            {
                string candidate = Path.Combine(directory.FullName, "Resources");
                if (Directory.Exists(Path.Combine(candidate, "Texts")))
                {
                    return candidate;
                }
            }
            return null;
        }
    }
}
