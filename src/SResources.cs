/*
 * Routes every asset, shader and scene request either to Unity's Resources API or to
 * SAssetBundleManager, depending on the static Mode. For bundle loads, a resource path is
 * lowercased and split by GetBundleNameAndResNameByResPath. The folder part becomes a dot-joined
 * bundle name and the last segment becomes the resource name. Load, LoadAll, LoadScene and
 * UnLoadAsset all read Mode on each call, so it must be set before the first load.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace XXEngine
{
    public class SResources
    {
        /// <summary>
        /// Read on every call, so changing it at runtime changes where later loads and unloads are
        /// sent; existing loaded objects are not affected.
        /// </summary>
        public static LoadMode Mode = LoadMode.Resources;

        public static Shader LoadShader(string shaderPath)
        {
            Shader shader;
            // On Android and iOS shaders are loaded like any other asset under a "Shader/" prefix
            // and so follow Mode; elsewhere they are looked up by shader name with Shader.Find.
            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
            {
                shader = Load<Shader>("Shader/" + shaderPath);
            }
            else
            {
                shader = Shader.Find(shaderPath);
            }
            return shader;
        }

        public static T Load<T>(string resPath) where T : UnityEngine.Object
        {
            // The "as T" cast yields null instead of throwing when the loaded object is of another
            // type.
            return Load(resPath) as T;
        }
        public static UnityEngine.Object Load(string resPath)
        {
            switch (Mode)
            {
                case LoadMode.Resources:
                    return UnityEngine.Resources.Load(resPath);
                case LoadMode.Assetbundle:
                    if (string.IsNullOrEmpty(resPath))
                    {
                        Log.Error("SResources Load Method resPath Is Null...");
                        return null;
                    }
                    string bundleName = "";
                    string resName = "";
                    // Example: "UI/Main/Panel" gives bundleName "ui.main" and resName "panel".
                    GetBundleNameAndResNameByResPath(resPath, out bundleName, out resName);
                    return SAssetBundleManager.LoadAsset(bundleName, resName);
                default:
                    return null;
            }
        }

        //不带后缀的
        public static UnityEngine.Object[] LoadAll(string resPath)
        {
            switch (Mode)
            {
                case LoadMode.Resources:
                    return UnityEngine.Resources.LoadAll(resPath);
                case LoadMode.Assetbundle:
                    if (string.IsNullOrEmpty(resPath))
                    {
                        Log.Error("SResources LoadAll Method resPath Is Null...");
                        return null;
                    }
                    resPath = resPath.ToLower();
                    string bundleName = "";
                    string resName = "";
                    GetBundleNameAndResNameByResPath(resPath, out bundleName, out resName);
                    // In bundle mode resName is discarded and every asset of the bundle is
                    // returned, so the last path segment only marks the end of the bundle name.
                    return SAssetBundleManager.LoadAllAssets(bundleName);
                default:
                    return null;
            }
        }

        //不带后缀的
        public static T[] LoadAll<T>(string resPath) where T : UnityEngine.Object
        {
            switch (Mode)
            {
                case LoadMode.Resources:
                    return UnityEngine.Resources.LoadAll<T>(resPath);
                case LoadMode.Assetbundle:
                    if (string.IsNullOrEmpty(resPath))
                    {
                        Log.Error("SResources LoadAll Method resPath Is Null...");
                        return null;
                    }
                    resPath = resPath.ToLower();
                    string bundleName = "";
                    string resName = "";
                    GetBundleNameAndResNameByResPath(resPath, out bundleName, out resName);
                    return SAssetBundleManager.LoadAllAssets<T>(bundleName);
                default:
                    return null;
            }
        }

        public static void LoadScene(string resPath, LoadSceneMode mode = LoadSceneMode.Single)
        {
            string bundleName = null;
            string resName = null;
            // resPath must not be null, since the helper calls ToLower on it. In Resources mode
            // only the last segment is used as the scene name, e.g. "Scenes/Battle" loads
            // "battle".
            GetBundleNameAndResNameByResPath(resPath, out bundleName, out resName);
            if (Mode == LoadMode.Resources)
            {
                SceneManager.LoadScene(resName, mode);
            }
            else
                SAssetBundleManager.LoadSceneAsset(bundleName, resName, mode);
        }

        public static void UnLoadAsset(string resPath)
        {
            if (string.IsNullOrEmpty(resPath))
                return;
            string bundleName = null;
            string resName = null;
            GetBundleNameAndResNameByResPath(resPath, out bundleName, out resName);
            // A path without '/' yields an empty bundle name, so there is nothing to unload.
            if (string.IsNullOrEmpty(bundleName))
                return;

            // The loaded check uses the bundle name with a ".ld" suffix, while the unload call
            // passes the bare bundle name.
            if (SAssetBundleManager.IsLoadAssetBundle(bundleName + ".ld"))
                SAssetBundleManager.UnLoadAssetBundleRes(bundleName, resName);
        }

        public static void UnLoadAsset(params UnityEngine.Object[] objs)
        {
            if (objs == null)
                return;
            // Only a null array is rejected; null elements inside it are passed on unchanged.
            SAssetBundleManager.UnLoadAsset(objs);
        }

        public static void UnLoadAllAssetBundle()
        {
            SAssetBundleManager.UnLoadAllAssetBundle();
        }

        /// <summary>
        /// Splits at the last '/': "a/b/c" gives bundle "a.b" and res "c". With no '/', bundle is
        /// "" and res is the whole lowercased path. A trailing slash, as in "a/", gives res "" and
        /// bundle "a".
        /// </summary>
        private static void GetBundleNameAndResNameByResPath(string resPath, out string bundleName, out string resName)
        {
            resPath = resPath.ToLower();
            string[] pathSplit = resPath.Split('/');
            if (pathSplit.Length > 1)
            {
                resName = pathSplit[pathSplit.Length - 1];
                bundleName = resPath.Substring(0, resPath.Length - resName.Length - 1);
                bundleName = bundleName.Replace('/', '.');
            }
            else
            {
                bundleName = "";
                resName = resPath;
            }
        }

        public static void Debugger(UnityEngine.Object[] arr)
        {
            foreach (var obj in arr)
            {
                Log.Debug("obj: " + obj);
            }
        }
    }
}
