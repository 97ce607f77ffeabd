// Stand-in for the Unity engine: AssetBundle. A bundle file is a zip archive, each entry one asset
// read as Resources reads a file; the manifest bundle's text entry AssetBundleManifest holds a line
// per bundle, "name: dep1 dep2".
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        static readonly List<AssetBundle> s_Loaded = new List<AssetBundle>();

        readonly Dictionary<string, byte[]> m_Entries = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, Object> m_Assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Loading the same file again gives a second bundle here; Unity logs an error and returns
        /// null while a bundle with the same files is still loaded.
        /// </summary>
        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            AssetBundle bundle = new AssetBundle { name = Path.GetFileName(path) };
            using (ZipArchive zip = ZipFile.OpenRead(path))
            {
                foreach (ZipArchiveEntry entry in zip.Entries)
                {
                    using (MemoryStream data = new MemoryStream())
                    {
                        entry.Open().CopyTo(data);
                        bundle.m_Entries[entry.FullName] = data.ToArray();
                    }
                }
            }
            s_Loaded.Add(bundle);
            return bundle;
        }

        /// <summary>
        /// Reads nothing yet: the file is opened on the first read of assetBundle after isDone,
        /// whereas Unity starts loading the bundle in the background at once.
        /// </summary>
        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            return new AssetBundleCreateRequest(path);
        }

        string EntryOf(string assetName)
        {
            return m_Entries.Keys.FirstOrDefault(k => string.Equals(Path.GetFileNameWithoutExtension(k), assetName, StringComparison.OrdinalIgnoreCase));
        }

        public bool Contains(string assetName)
        {
            return EntryOf(assetName) != null;
        }

        public string[] GetAllAssetNames()
        {
            return m_Entries.Keys.Select(k => k.ToLowerInvariant()).ToArray();
        }

        public Object LoadAsset(string assetName)
        {
            string entry = EntryOf(assetName);
            if (entry == null) return null;
            if (m_Assets.TryGetValue(entry, out Object asset) && asset != null) return asset;
            if (Path.GetFileNameWithoutExtension(entry) == "AssetBundleManifest")
                asset = new AssetBundleManifest(Encoding.UTF8.GetString(m_Entries[entry])) { name = "AssetBundleManifest" };
            else
                asset = Resources.MakeAsset(entry, m_Entries[entry], null);
            m_Assets[entry] = asset;
            return asset;
        }

        /// <summary>
        /// The asset is loaded synchronously on the first read of allAssets or asset once isDone,
        /// not in the background as in Unity.
        /// </summary>
        public AssetBundleRequest LoadAssetAsync(string name)
        {
            return new AssetBundleRequest(() => new[] { LoadAsset(name) });
        }

        public Object[] LoadAllAssets()
        {
            return LoadAllAssets<Object>();
        }

        public T[] LoadAllAssets<T>() where T : Object
        {
            return m_Entries.Keys.Select(k => LoadAsset(Path.GetFileNameWithoutExtension(k))).OfType<T>().ToArray();
        }

        public AssetBundleRequest LoadAllAssetsAsync()
        {
            return new AssetBundleRequest(LoadAllAssets);
        }

        /// <summary>
        /// With true, the assets loaded from it are destroyed too.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
            {
                foreach (Object asset in m_Assets.Values)
                {
                    if (!ReferenceEquals(asset, null)) asset.m_Destroyed = true;
                }
            }
            m_Assets.Clear();
            s_Loaded.Remove(this);
            m_Destroyed = true;
        }

        public static void UnloadAllAssetBundles(bool unloadAllObjects)
        {
            foreach (AssetBundle bundle in s_Loaded.ToArray()) bundle.Unload(unloadAllObjects);
        }
    }

    public class AssetBundleManifest : Object
    {
        readonly Dictionary<string, string[]> m_Dependencies = new Dictionary<string, string[]>();

        internal AssetBundleManifest(string text)
        {
            foreach (string line in text.Split('\n'))
            {
                string[] parts = line.Split(':');
                if (parts[0].Trim().Length == 0) continue;
                m_Dependencies[parts[0].Trim()] = parts.Length > 1 ? parts[1].Split(' ', StringSplitOptions.RemoveEmptyEntries) : new string[0];
            }
        }

        public string[] GetAllAssetBundles()
        {
            return m_Dependencies.Keys.ToArray();
        }

        /// <summary>
        /// Direct and indirect dependencies.
        /// </summary>
        public string[] GetAllDependencies(string assetBundleName)
        {
            List<string> all = new List<string>();
            Queue<string> todo = new Queue<string>(new[] { assetBundleName });
            while (todo.Count > 0)
            {
                if (!m_Dependencies.TryGetValue(todo.Dequeue(), out string[] deps)) continue;
                foreach (string dep in deps)
                {
                    if (dep == assetBundleName || all.Contains(dep)) continue;
                    all.Add(dep);
                    todo.Enqueue(dep);
                }
            }
            return all.ToArray();
        }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        readonly Func<Object[]> m_Load;
        Object[] m_Result;

        internal AssetBundleRequest(Func<Object[]> load)
        {
            m_Load = load;
        }

        public Object[] allAssets
        {
            get
            {
                if (!isDone) return null;
                return m_Result ?? (m_Result = m_Load());
            }
        }

        public Object asset
        {
            get { return allAssets == null || allAssets.Length == 0 ? null : allAssets[0]; }
        }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        readonly string m_Path;
        AssetBundle m_Bundle;
        bool m_Loaded;

        internal AssetBundleCreateRequest(string path)
        {
            m_Path = path;
        }

        public AssetBundle assetBundle
        {
            get
            {
                if (!isDone) return null;
                if (!m_Loaded)
                {
                    m_Loaded = true;
                    m_Bundle = AssetBundle.LoadFromFile(m_Path);
                }
                return m_Bundle;
            }
        }
    }
}
