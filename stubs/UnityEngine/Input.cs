// Stand-in for the engine's touch and key input, part of the headless engine stand-in: the host sets
// the touches (kept until changed) and the keys pressed in the next frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
    }

    public static class Input
    {
        static Touch[] s_touches = new Touch[0];
        static readonly HashSet<KeyCode> s_keysPending = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_keysDown = new HashSet<KeyCode>();

        public static int touchCount => s_touches.Length;

        public static Touch GetTouch(int index)
        {
            return s_touches[index];
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return s_keysDown.Contains(key);
        }

        /// <summary>
        /// Phases stay as given on every frame until the next call, unlike the engine, which
        /// reports Began only in a touch's first frame.
        /// </summary>
        public static void TouchesSet(Touch[] touches)
        {
            s_touches = touches == null ? new Touch[0] : (Touch[])touches.Clone();
        }

        public static void KeyDownSet(KeyCode key)
        {
            s_keysPending.Add(key);
        }

        internal static void FrameBegin()
        {
            s_keysDown.UnionWith(s_keysPending);
            s_keysPending.Clear();
        }

        internal static void FrameEnd()
        {
            s_keysDown.Clear();
        }

        internal static void Clear()
        {
            s_touches = new Touch[0];
            s_keysPending.Clear();
            s_keysDown.Clear();
        }
    }
}
