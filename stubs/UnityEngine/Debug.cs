// Stand-in for the engine's Debug log (part of the headless engine stand-in): prints through the engine host.
namespace UnityEngine
{
    public static class Debug
    {
        public static void LogWarning(object message)
        {
            if (EngineHost.Verbose) EngineHost.Print("debug: " + message);
        }

        public static void LogError(object message)
        {
            EngineHost.Print("error: " + message);
        }
    }
}
