// Stand-in for the engine's renderers, materials, text meshes, colliders, cameras and screen, part of the
// headless engine stand-in: nothing is drawn, they keep the state the game sets and the host reads.
namespace UnityEngine
{
    public class Renderer : Component
    {
        Material m_material;

        public bool enabled { get; set; } = true;

        public string sortingLayerName { get; set; } = "Default";

        public int sortingOrder { get; set; }

        public Material material => m_material ?? (m_material = new Material());
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }

        public Color color { get; set; } = Color.white;
    }

    public class MeshRenderer : Renderer
    {
    }

    public class Material : Object
    {
        internal Material()
        {
        }

        internal Material(Material source)
        {
            color = source.color;
        }

        public Color color { get; set; } = Color.white;
    }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";

        public Color color { get; set; } = Color.white;

        public TextAnchor anchor { get; set; }

        public TextAlignment alignment { get; set; }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    // An orthographic projection of orthographicSize (half height) over the screen, centred on the camera.
    public class Camera : Behaviour
    {
        public bool orthographic { get; set; }

        public float orthographicSize { get; set; } = 5f;

        public float aspect => Screen.width / (float)Screen.height;

        public static Camera main
        {
            get
            {
                foreach (Behaviour behaviour in EngineHost.s_behaviours)
                {
                    if (behaviour is Camera camera && camera.Alive && camera.enabled
                        && camera.gameObject.activeInHierarchy && camera.name == "Main Camera")
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        public Vector3 ScreenToWorldPoint(Vector3 point)
        {
            Vector3 centre = transform.position;
            return new Vector3(
                centre.x + (point.x / Screen.width * 2f - 1f) * orthographicSize * aspect,
                centre.y + (point.y / Screen.height * 2f - 1f) * orthographicSize,
                centre.z + point.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 point)
        {
            Vector3 centre = transform.position;
            return new Vector3(
                ((point.x - centre.x) / (orthographicSize * aspect) + 1f) / 2f * Screen.width,
                ((point.y - centre.y) / orthographicSize + 1f) / 2f * Screen.height,
                point.z - centre.z);
        }
    }

    public static class Screen
    {
        public static int width { get; internal set; } = 480;

        public static int height { get; internal set; } = 800;
    }
}
