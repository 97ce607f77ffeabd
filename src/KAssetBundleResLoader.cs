/*
 * Holds one opened AssetBundle and exposes synchronous loads and coroutine loads of single assets
 * or all assets. The synchronous methods check for a null bundle, log a warning and return null.
 * The coroutine methods use the bundle directly. Dispose unloads the bundle together with every
 * object loaded from it.
 */
using System;
using System.Collections;
using UnityEngine;

namespace XXEngine
{
    public class KAssetBundleResLoader : IDisposable, ILoader
    {
        private AssetBundle _assetBundle;

        public KAssetBundleResLoader(AssetBundle assetBundle)
        {
            _assetBundle = assetBundle;
        }

        public UnityEngine.Object LoadAsset(string resName)
        {
            // The Contains check makes a missing name return null with a warning rather than
            // reaching LoadAsset.
            if (_assetBundle == null || !_assetBundle.Contains(resName))
            {
                Log.Warning("res not contain");
                return null;
            }
            return _assetBundle.LoadAsset(resName);
        }

        public IEnumerator LoadAssetAsync(string resName, Action<UnityEngine.Object, float> callback)
        {
            // No null check on the bundle here, so this must only run on a loader built from a
            // successfully opened bundle.
            AssetBundleRequest request = _assetBundle.LoadAssetAsync(resName);
            while (request != null && !request.isDone)
            {
                // While loading, the callback receives a null object and the progress; the asset
                // arrives only in the final call.
                if (callback != null) callback(null, request.progress);
                yield return request.asset;
            }
            if (callback != null) callback(request.asset, request.progress);
        }

        public UnityEngine.Object[] LoadAllAssets()
        {
            if (_assetBundle == null)
            {
                Log.Warning("res not contain");
                return null;
            }
            return _assetBundle.LoadAllAssets();
        }

        public T[] LoadAllAssets<T>() where T : UnityEngine.Object
        {
            if (_assetBundle == null)
            {
                Log.Warning("res not contain");
                return null;
            }
            return _assetBundle.LoadAllAssets<T>();
        }

        public IEnumerator LoadAllAssetAsync(Action<UnityEngine.Object[], float> callback)
        {
            AssetBundleRequest request = _assetBundle.LoadAllAssetsAsync();

            while (request != null && !request.isDone)
            {
                if (callback != null) callback(null, request.progress);
                // The yielded value is ignored by Unity's coroutine scheduler, so the loop
                // effectively waits one frame per step.
                yield return request.allAssets;
            }
            if (callback != null) callback(request.allAssets, request.progress);
        }

        public void Dispose()
        {
            if (_assetBundle == null) return;
            Log.Critical("AssetBundle UnLoad " + _assetBundle.name);
            // Unload(true) also destroys all objects already loaded from this bundle, so
            // references held elsewhere become destroyed objects.
            _assetBundle.Unload(true);
        }

        public void Debugger()
        {
            string[] names = _assetBundle.GetAllAssetNames();
            for (int i = 0; i < names.Length; i++)
            {
                Log.Critical("AssetBundle contian asset name == " + names[i]);
            }
        }
    }
}
