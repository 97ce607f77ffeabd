/*
 * Opens the manifest bundle synchronously in the constructor through SAssetBundleLoader and keeps
 * its AssetBundleManifest for bundle-list and dependency queries. ManifestPath gets the first path
 * segment when resPath contains '/', otherwise it stays empty.
 */
using UnityEngine;

namespace XXEngine
{
    public class SAssetBundleManifestLoader
    {
        private readonly AssetBundleManifest _assetManifest;
        public string ManifestPath = "";

        public SAssetBundleManifestLoader(string resPath)
        {
            Log.Critical("SAssetBundleManifestLoader: " + resPath);
            string[] tmp = resPath.Split('/');
            if (tmp.Length > 1) ManifestPath = tmp[0];
            SAssetBundleLoader bundleLoader = new SAssetBundleLoader(resPath);
            AssetBundle bundle = bundleLoader.LoadAssetBundle();
            // The manifest bundle must be present: if loading fails, bundle is null and this line
            // throws, so the constructor does not complete.
            _assetManifest = bundle.LoadAsset("AssetBundleManifest") as AssetBundleManifest;
        }

        public string[] GetAllDependencies(string bundleName)
        {
            // Unity returns both direct and indirect dependencies here, so the list can be used as
            // the full load order set for a bundle.
            return _assetManifest.GetAllDependencies(bundleName);
        }

        public string[] GetAllAssetBundles()
        {
            return _assetManifest.GetAllAssetBundles();
        }

        public void Debugger()
        {
            string[] tmpBundles = _assetManifest.GetAllAssetBundles();
            for (int i = 0; i < tmpBundles.Length; i++)
            {
                Log.Critical("AssetBundle contian asset name == " + tmpBundles[i]);
            }
        }
    }
}
