/*
 * Represents one bundle file and the loader for its contents. The constructor precomputes two
 * candidate file paths, one under the download folder and one under streaming assets, each with
 * the manifest's subfolder. The sync and async loads pick a path, open the bundle and wrap it in a
 * KAssetBundleResLoader. ResLoader stays null until a load succeeds, and Dispose unloads the
 * bundle and clears ResLoader.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;

namespace XXEngine
{
    public class SAssetBundleLoader
    {
        public string BundlePersistentDataPath;
        public string BundleStreamingAssetsDataPath;
        private string _bundleName;
        private KAssetBundleResLoader _resLoader;

        public string BundleName
        {
            get { return _bundleName; }
            private set { _bundleName = value; }
        }

        public KAssetBundleResLoader ResLoader
        {
            get { return _resLoader; }
            private set { _resLoader = value; }
        }

        public SAssetBundleLoader(string bundleName)
        {
            _resLoader = null;
            BundleName = bundleName;
            // Example: AssetBundlePath "/data", subfolder "res", bundle "ui.main" gives
            // "/data/res/ui.main".
            string tmp = SAssetBundleManager.GetManifestAssetResPath(bundleName);
            BundlePersistentDataPath = Path.Combine(SAssetBundleManager.AssetBundlePath, tmp);
            BundlePersistentDataPath = Path.Combine(BundlePersistentDataPath, bundleName);
            BundleStreamingAssetsDataPath = Path.Combine(SPathTools.GetPlatformStreamingAssetsPathDataPath(), tmp);
            BundleStreamingAssetsDataPath = Path.Combine(BundleStreamingAssetsDataPath, bundleName);
        }

        public AssetBundle LoadAssetBundle()
        {
            string pathBundle = BundlePersistentDataPath;
            // The persistent copy is preferred when it exists; the streaming path is used without
            // an existence check, and a missing file makes LoadFromFile return null, which is
            // handled below.
            if (!File.Exists(pathBundle))
            {
                pathBundle = BundleStreamingAssetsDataPath;
            }
            Log.Critical("AassetBundle File Load : " + pathBundle);
            AssetBundle bundle = AssetBundle.LoadFromFile(pathBundle);
            if (bundle != null)
            {
                _resLoader = new KAssetBundleResLoader(bundle);
                return bundle;
            }
            else
            {
                Log.Error("bundle file is not exist == " + BundleName);
                return null;
            }
        }

        public IEnumerator LoadAssetBundleAsync(Action<string, float> loadProgress)
        {
            // Searches AssetBundlePath first, then the platform persistent folder, then streaming
            // assets, each with the manifest subfolder.
            string pathBundle = BundlePersistentDataPath;
            if (!File.Exists(pathBundle))
            {
                pathBundle = Path.Combine(SPathTools.GetPlatformPersistentDataPath(), SAssetBundleManager.GetManifestAssetResPath(BundleName), BundleName);
                if (!File.Exists(pathBundle))
                {
                    pathBundle = BundleStreamingAssetsDataPath;
                }
            }
            AssetBundleCreateRequest request = AssetBundle.LoadFromFileAsync(pathBundle);
            while (request != null && !request.isDone)
            {
                // The callback is called once per frame with the bundle name and current progress
                // while loading.
                if (loadProgress != null) loadProgress(BundleName, request.progress);
                yield return request.progress;
            }
            // Success is judged by progress reaching 1 with a bundle; only then is ResLoader set and
            // the final callback sent, so a failed load leaves ResLoader null.
            if (request.progress >= 1.0f && request.assetBundle != null)
            {
                _resLoader = new KAssetBundleResLoader(request.assetBundle);
                if (loadProgress != null) loadProgress(BundleName, request.progress);
            }
            else
            {
                Log.Error("load bundle error == " + BundleName);
            }
        }

        public void Debugger()
        {
            if (_resLoader != null)
            {
                _resLoader.Debugger();
            }
        }

        public void Dispose()
        {
            // Once the loader has been cleared, later calls return at once.
            if (_resLoader == null) return;
            _resLoader.Dispose();
            _resLoader = null;
        }
    }
}
