// Stand-in for the engine's Resources folder and its assets, part of the headless engine stand-in:
// .txt gives a TextAsset, .prefab a prefab built from its layout, .png a Sprite or Texture2D (size read
// from the header), .wav an AudioClip (length read from the header); each named by its file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly string[] s_allExtensions = { ".prefab", ".txt", ".png", ".wav" };
        static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        // A component type gives that component of the prefab's root.
        public static Object Load(string path, Type systemTypeInstance)
        {
            string root = EngineHost.ResourcesRoot;
            if (root == null)
            {
                return null;
            }
            foreach (string extension in Extensions(systemTypeInstance))
            {
                string file = Path.Combine(root, path + extension);
                if (File.Exists(file))
                {
                    return Typed(FileLoad(file, systemTypeInstance), systemTypeInstance);
                }
            }
            return null;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            var found = new List<T>();
            string root = EngineHost.ResourcesRoot;
            string folder = root == null ? null : Path.Combine(root, path);
            if (folder == null || !Directory.Exists(folder))
            {
                return found.ToArray();
            }
            var files = new List<string>(Directory.GetFiles(folder, "*", SearchOption.AllDirectories));
            files.Sort(StringComparer.Ordinal);
            foreach (string file in files)
            {
                if (Array.IndexOf(Extensions(typeof(T)), Path.GetExtension(file)) >= 0 && Typed(FileLoad(file, typeof(T)), typeof(T)) is T asset)
                {
                    found.Add(asset);
                }
            }
            return found.ToArray();
        }

        public static void UnloadAsset(Object assetToUnload)
        {
        }

        internal static void CacheClear()
        {
            s_cache.Clear();
        }

        static string[] Extensions(Type type)
        {
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                return new[] { ".prefab" };
            }
            if (type == typeof(TextAsset))
            {
                return new[] { ".txt" };
            }
            if (type == typeof(Sprite) || type == typeof(Texture2D))
            {
                return new[] { ".png" };
            }
            return type == typeof(AudioClip) ? new[] { ".wav" } : s_allExtensions;
        }

        static Object Typed(Object asset, Type type)
        {
            if (asset is GameObject prefab && typeof(Component).IsAssignableFrom(type))
            {
                return prefab.GetComponent(type);
            }
            return type.IsInstanceOfType(asset) ? asset : null;
        }

        static Object FileLoad(string file, Type type)
        {
            string extension = Path.GetExtension(file);
            bool sprite = extension == ".png" && type == typeof(Sprite);
            string key = sprite ? file + "#sprite" : file;
            if (s_cache.TryGetValue(key, out Object cached))
            {
                return cached;
            }
            string name = Path.GetFileNameWithoutExtension(file);
            Object asset;
            switch (extension)
            {
                case ".prefab":
                    asset = Layout.Build(File.ReadAllText(file), file);
                    break;
                case ".txt":
                    asset = new TextAsset(File.ReadAllText(file)) { name = name };
                    break;
                case ".png":
                    asset = sprite ? new Sprite((Texture2D)FileLoad(file, typeof(Texture2D))) { name = name } : PngRead(file, name);
                    break;
                default:
                    asset = new AudioClip(WavLength(file)) { name = name };
                    break;
            }
            s_cache[key] = asset;
            return asset;
        }

        static Texture2D PngRead(string file, string name)
        {
            byte[] bytes = File.ReadAllBytes(file);
            bool png = bytes.Length >= 24 && Encoding.ASCII.GetString(bytes, 12, 4) == "IHDR";
            return new Texture2D(png ? BigEndian(bytes, 16) : 0, png ? BigEndian(bytes, 20) : 0) { name = name };
        }

        static float WavLength(string file)
        {
            byte[] bytes = File.ReadAllBytes(file);
            int byteRate = 0;
            for (int offset = 12; offset + 8 <= bytes.Length;)
            {
                string chunk = Encoding.ASCII.GetString(bytes, offset, 4);
                int size = LittleEndian(bytes, offset + 4);
                if (chunk == "fmt " && offset + 20 <= bytes.Length)
                {
                    byteRate = LittleEndian(bytes, offset + 16);
                }
                else if (chunk == "data" && byteRate > 0)
                {
                    return size / (float)byteRate;
                }
                if (size < 0 || size > bytes.Length)
                {
                    break;
                }
                offset += 8 + size + (size & 1);
            }
            return 0f;
        }

        static int BigEndian(byte[] bytes, int offset)
        {
            return bytes[offset] << 24 | bytes[offset + 1] << 16 | bytes[offset + 2] << 8 | bytes[offset + 3];
        }

        static int LittleEndian(byte[] bytes, int offset)
        {
            return bytes[offset] | bytes[offset + 1] << 8 | bytes[offset + 2] << 16 | bytes[offset + 3] << 24;
        }
    }

    public class TextAsset : Object
    {
        internal TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; }
    }

    public class Texture2D : Object
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public int width { get; }

        public int height { get; }

        public TextureWrapMode wrapMode { get; set; }
    }

    public class Sprite : Object
    {
        internal Sprite(Texture2D texture)
        {
            textureRect = new Rect(0, 0, texture.width, texture.height);
        }

        public Rect textureRect { get; }
    }

    public class AudioClip : Object
    {
        internal AudioClip(float length)
        {
            this.length = length;
        }

        public float length { get; }
    }
}
