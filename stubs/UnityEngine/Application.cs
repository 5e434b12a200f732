// Stand-in for the engine's application, device, and time services, part of the headless engine
// stand-in: the platform is the phone, data goes to the folder the host gives, URLs are printed, and
// quitting and level loads go to the host's loop.
using System;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public static class Application
    {
        public static RuntimePlatform platform => RuntimePlatform.Android;

        public static string persistentDataPath { get; internal set; }

        public static void OpenURL(string url)
        {
            EngineHost.Print("url: " + url);
        }

        public static void Quit()
        {
            EngineHost.QuitRequest();
        }

        public static void LoadLevel(string name)
        {
            EngineHost.LevelRequest(name);
        }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier
        {
            get
            {
                byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
                return Convert.ToHexString(hash).ToLowerInvariant();
            }
        }

        public static int systemMemorySize => 2048;
    }

    public static class Time
    {
        public static float deltaTime => EngineHost.FrameDuration;
    }
}
