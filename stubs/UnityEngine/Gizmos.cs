// Stand-in for the engine's editor Gizmos (part of the headless engine stand-in): nothing is drawn headless.
namespace UnityEngine
{
    public static class Gizmos
    {
        public static Color color { get; set; }

        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}
