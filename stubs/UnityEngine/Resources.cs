// Stand-in for the Unity engine: assets, and Resources read from files under
// Application.dataPath + "/Resources/".
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public string text { get; internal set; }
        public byte[] bytes { get; internal set; }
    }

    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
    }

    public class Sprite : Object
    {
    }

    public class Shader : Object
    {
        public static Shader Find(string name)
        {
            // Gives a new Shader for any name; Unity returns null when no shader of that name
            // exists.
            return new Shader { name = name };
        }
    }

    public static class Resources
    {
        static readonly string[] s_Extensions = { ".txt", ".csv", ".json", ".xml", ".bytes", ".png", ".jpg", ".shader" };

        /// <summary>
        /// Makes the asset a file holds, by its extension; null for a kind it does not know.
        /// </summary>
        internal static Object MakeAsset(string fileName, byte[] data, Type wanted)
        {
            string ext = Path.GetExtension(fileName).ToLowerInvariant();
            Object asset;
            if (ext == ".png" || ext == ".jpg")
                asset = wanted != null && typeof(Texture).IsAssignableFrom(wanted) ? new Texture2D() : new Sprite();
            else if (ext == ".shader") asset = new Shader();
            else if (Array.IndexOf(s_Extensions, ext) >= 0) asset = new TextAsset { text = Encoding.UTF8.GetString(data), bytes = data };
            else return null;
            asset.name = Path.GetFileNameWithoutExtension(fileName);
            return asset;
        }

        static string Root
        {
            get { return Path.Combine(Application.dataPath, "Resources"); }
        }

        static Object LoadFile(string file, Type wanted)
        {
            // Each load builds a new object from the file, so two loads of one path give two
            // objects; Unity returns the same loaded asset.
            Object asset = MakeAsset(file, File.ReadAllBytes(file), wanted);
            return asset != null && (wanted == null || wanted.IsInstanceOfType(asset)) ? asset : null;
        }

        public static Object Load(string path)
        {
            return Load(path, null);
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        static Object Load(string path, Type wanted)
        {
            foreach (string ext in s_Extensions)
            {
                string file = Path.Combine(Root, path + ext);
                if (File.Exists(file)) return LoadFile(file, wanted);
            }
            return null;
        }

        public static Object[] LoadAll(string path)
        {
            return LoadAll(path, typeof(Object)).ToArray();
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            return LoadAll(path, typeof(T)).Cast<T>().ToArray();
        }

        static List<Object> LoadAll(string path, Type wanted)
        {
            List<Object> all = new List<Object>();
            string dir = Path.Combine(Root, path);
            if (!Directory.Exists(dir))
            {
                Object one = Load(path, wanted == typeof(Object) ? null : wanted);
                if (one != null) all.Add(one);
                return all;
            }
            string[] files = Directory.GetFiles(dir, "*.*", SearchOption.AllDirectories);
            Array.Sort(files, StringComparer.Ordinal);
            foreach (string file in files)
            {
                Object asset = LoadFile(file, wanted == typeof(Object) ? null : wanted);
                if (asset != null) all.Add(asset);
            }
            return all;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // Frees nothing here; Unity unloads the assets that nothing references.
            return new AsyncOperation();
        }
    }
}
