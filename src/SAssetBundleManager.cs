/*
 * Loads Unity AssetBundles by name, tracks which bundles depend on which, and caches the objects
 * taken out of them. Awake loads the platform manifest through LoadManifestAsset, which indexes
 * every bundle name it lists so later loads can find their dependencies. LoadAssetBundle and
 * LoadAssetBundleAsync create one SAssetBundleRelationManager per bundle in _loadHelper. They load
 * each dependency first and record the requester as its reference. LoadAsset and its variants add
 * the ".ld" suffix, serve from the _bundleResHelper cache when they can and add new results to it.
 * The unload methods release cached objects and drop a bundle once nothing of it stays cached.
 * Most state is static; _manifestHelper lives on the singleton Instance.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using Object = UnityEngine.Object;

namespace XXEngine
{
    /// <summary>
    /// AssetBundle管理器
    /// </summary>  
    public class SAssetBundleManager : UnitySingleton<SAssetBundleManager> {
        /// <summary>
        /// 加载清单文件
        /// </summary>
        public static SAssetBundleManifestLoader LoadManifestAsset(string resPath)
        {
            // Manifests are cached by path, so a second call returns the same loader without
            // reading it again.
            if (_manifestDict.ContainsKey(resPath)) {
                return _manifestDict[resPath];
            } else {
                SAssetBundleManifestLoader tmpObj = new SAssetBundleManifestLoader(resPath);

                foreach (string bundleName in tmpObj.GetAllAssetBundles()) {
                    // Dictionary.Add throws if another manifest already listed this bundle name,
                    // and then this manifest is never recorded in _manifestDict.
                    Instance._manifestHelper.Add(bundleName, tmpObj);
                }

                _manifestDict.Add(resPath, tmpObj);
                return tmpObj;
            }
        }

        /// <param name="bundleName">.ld结尾的</param>
        public static string GetManifestAssetResPath(string bundleName) {
            // Maps a bundle name to the path of the manifest that listed it.
            if (Instance._manifestHelper.ContainsKey(bundleName)) {
                return Instance._manifestHelper[bundleName].ManifestPath;
            }

            return "";
        }

        /// <summary>
        /// 是否已经加载AssetBunldle
        /// </summary>
        public static bool IsLoadAssetBundle(string bundleName)
        {
            // True as soon as an entry exists, including one created only as a dependency or one
            // whose async load has not finished.
            return _loadHelper.ContainsKey(bundleName);
        }

        /// <summary>
        /// 加载资源Bundle包
        /// （有两个Bundle包对一个资源Bundle包有依赖）-- Game1_Scene1.u3d存为依赖bundle
        /// </summary>
        /// <param name="bundleName">Bundle包名（必须在打包时包含后缀在加载时不用带后缀）</param>
        public static SAssetBundleRelationManager LoadAssetBundle(string bundleName) {
            // 判断key值（包名）是否在对应Manifest文件中
            if (!Instance._manifestHelper.ContainsKey(bundleName)) {
                // Bundles not listed in any loaded manifest are refused, so LoadManifestAsset must
                // run first; Awake does this for the platform manifest.
                Log.Warning(bundleName + " ManifestAsset Is Not Load...");
                return null;
            }

            // 是否已经包含bundle
            if (IsLoadAssetBundle(bundleName)) {
                Log.Warning("SAssetBundleRelationManager have contain bundle name == " + bundleName);
                return _loadHelper[bundleName];
            }

            // 建立资源管理器
            SAssetBundleRelationManager tmpRelManager = new SAssetBundleRelationManager(bundleName);
            // Registered before the bundle itself is loaded, so IsLoadAssetBundle is already true
            // while the load is under way.
            _loadHelper.Add(bundleName, tmpRelManager);

            // 加载所依赖资源
            string[] dependences = Instance._manifestHelper[bundleName].GetAllDependencies(bundleName);   // dependencesList
            tmpRelManager.SetDependences(dependences);

            // Each dependency is loaded, or gains a reference if already present, before this
            // bundle, since Unity needs dependency bundles in memory for assets that use them.
            for (int i = 0; i < dependences.Length; i++) {
                // 我依赖于谁 谁的引用计数+1   // 添加依赖对象
                LoadAssetBundleDependences(dependences[i], bundleName);
            }

            // 真正的加载资源
            tmpRelManager.AssetBundleLoader.LoadAssetBundle();

            return tmpRelManager;
        }

        /// <summary>
        /// 异步加载
        /// </summary>
        public SAssetBundleRelationManager LoadAssetBundleAsync(string bundleName, Action<string, float> callback)
        {
            // Instance method, unlike LoadAssetBundle, because it starts a coroutine on this
            // component.
            if (!_manifestHelper.ContainsKey(bundleName)) {
                Log.Warning(bundleName + " ManifestAsset Is Not Load...");
                return null;
            }

            if (IsLoadAssetBundle(bundleName)) return _loadHelper[bundleName];

            SAssetBundleRelationManager tmpRelManager = new SAssetBundleRelationManager(bundleName);
            _loadHelper.Add(bundleName, tmpRelManager);

            // 先加载所依赖资源，再异步加载自己
            string[] dependences = _manifestHelper[bundleName].GetAllDependencies(bundleName);
            tmpRelManager.SetDependences(dependences);
            for (int i = 0; i < dependences.Length; i++) {
                LoadAssetBundleDependences(dependences[i], bundleName);
            }

            // Only this bundle loads asynchronously, as its dependencies were loaded synchronously
            // above. At progress 1 the relation manager is marked finished before the caller's
            // callback sees that progress.
            StartCoroutine(tmpRelManager.AssetBundleLoader.LoadAssetBundleAsync((name, progress) => {
                if (progress >= 1) tmpRelManager.BundleFinish(name);
                if (callback != null) callback(name, progress);
            }));
            return tmpRelManager;
        }

        // 记录依赖关系 加载依赖的资源
        private static void LoadAssetBundleDependences(string bundleName, string refName) {
            // A new dependency loads synchronously with the requester as its first reference; an
            // existing one just gains another, so a bundle needed by two others holds two
            // references.
            if (!IsLoadAssetBundle(bundleName)) {
                SAssetBundleRelationManager tmpRelManager = new SAssetBundleRelationManager(bundleName);
                tmpRelManager.AddReference(refName);
                _loadHelper.Add(bundleName, tmpRelManager);//每转载过一个bundle，就添加一个字典键值对
                tmpRelManager.AssetBundleLoader.LoadAssetBundle();
            } else {
                _loadHelper[bundleName].AddReference(refName);
            }
        }

        /// <summary>
        /// Null objects are skipped, and a name already cached keeps its first object because
        /// AddResObj ignores repeats.
        /// </summary>
        private static void AddBundleRes(string bundleName, params Object[] objs)
        {
            SAssetBundleObjects tmpObj = null;
            if (_bundleResHelper.ContainsKey(bundleName)) {
                tmpObj = _bundleResHelper[bundleName];
            } else {
                tmpObj = new SAssetBundleObjects();
                _bundleResHelper.Add(bundleName, tmpObj);
            }

            foreach (Object one in objs)
            {
                if (one != null)
                    tmpObj.AddResObj(one.name, one);
            }
        }

        /// <summary>
        /// 加载资源
        /// </summary>
        /// <param name="bundleName">Bundle包名</param>
        /// <param name="resName">资源名</param>
		public static Object LoadAsset(string bundleName, string resName) {
			// The suffix is always appended, so callers pass the bare name, e.g. "hero" becomes
			// "hero.ld"; LoadAllAssets adds it only when missing.
			bundleName = bundleName + ".ld";
			Object resObj = null;
			// 优先加载缓存
			if (_bundleResHelper.ContainsKey(bundleName) && _bundleResHelper[bundleName].IsLoadRes(resName))
			{
				// Lookup ignores case, as the cache stores names lower-cased.
				resObj = _bundleResHelper[bundleName].GetResObj(resName);
				return resObj;
			}

			if (IsLoadAssetBundle(bundleName))
			{
				resObj = _loadHelper[bundleName].AssetBundleLoader.ResLoader.LoadAsset(resName);
			}
			else
			{
				// If the bundle is in no manifest, LoadAssetBundle returns null and so does this
				// method; AddBundleRes then skips the null.
				resObj = LoadAssetBundle(bundleName)?.AssetBundleLoader.ResLoader.LoadAsset(resName);
			}
			AddBundleRes(bundleName, resObj);
			return resObj;
		}

        public static void LoadSceneAsset(string bundleName, string resName, LoadSceneMode mode=LoadSceneMode.Single)
        {
            // Scene bundles use the ".u3d" suffix, so UnLoadBundle, which appends ".ld", cannot
            // release them; UnLoadAllAssetBundle does dispose them.
            bundleName = bundleName + ".u3d";

            if (!IsLoadAssetBundle(bundleName)) LoadAssetBundle(bundleName);            

            // Loads the scene by name from the bundle now in memory; Unity finishes the switch in
            // a later frame.
            SceneManager.LoadScene(resName, mode);            
        }

        public static Object LoadAsset<T>(string bundleName, string resName) where T : Object
        {
            // Declared to return Object, not T; the as-cast yields null when the asset has another
            // type.
            return LoadAsset(bundleName, resName) as T;
        }

        /// <summary>
        /// 通过指定bundle加载全部资源
        /// </summary>
        /// <param name="bundleName"> Bundle包名</param>
        public static Object[] LoadAllAssets(string bundleName)
        {
            // Adds the suffix only when missing, unlike LoadAsset, so both "hero" and "hero.ld"
            // work here.
            if (!bundleName.EndsWith(".ld")) bundleName += ".ld";
            Object[] resObjs = null;
            if (IsLoadAssetBundle(bundleName))
            {
                resObjs = _loadHelper[bundleName].AssetBundleLoader.ResLoader.LoadAllAssets();
            }
            else
            {
                resObjs = LoadAssetBundle(bundleName).AssetBundleLoader.ResLoader.LoadAllAssets();
            }
            AddBundleRes(bundleName, resObjs);
            return resObjs;
        }

        public static T[] LoadAllAssets<T>(string bundleName) where T : Object
        {
            if (!bundleName.EndsWith(".ld")) bundleName += ".ld";
            T[] resObjs = null;
            if (IsLoadAssetBundle(bundleName))
            {
                resObjs = _loadHelper[bundleName].AssetBundleLoader.ResLoader.LoadAllAssets<T>();
            }
            else
            {
                resObjs = LoadAssetBundle(bundleName).AssetBundleLoader.ResLoader.LoadAllAssets<T>();
            }
            AddBundleRes(bundleName, resObjs);
            return resObjs;
        }

        /// <summary>
        /// 异步加载资源
        /// </summary>
        public static void LoadAssetAnync(string bundleName, string resName, Action<Object, float> loadingCallBack)
        {
            bundleName = bundleName + ".ld";
            // Without a callback nothing is loaded at all.
            if (loadingCallBack == null) return;

            // 优先缓存加载
            if (_bundleResHelper.ContainsKey(bundleName) && _bundleResHelper[bundleName].IsLoadRes(resName))
            {
                Object tmpObj = _bundleResHelper[bundleName].GetResObj(resName);
                // A cache hit reports the object with progress 1 synchronously, before this method
                // returns.
                loadingCallBack(tmpObj, 1);
                return;
            }

            if (IsLoadAssetBundle(bundleName))
            {
                // The resource coroutine runs on the singleton, and the object is cached once
                // progress reaches 1.
                Instance.StartCoroutine(_loadHelper[bundleName].AssetBundleLoader.ResLoader.LoadAssetAsync(resName,
                    (tmpObj, progress) => {
                        loadingCallBack(tmpObj, progress);
                        if (progress >= 1)
                        {
                            AddBundleRes(bundleName, tmpObj);
                        }
                    })
                );
            }
            else
            {
                Instance.StartCoroutine(LoadAssetBundle(bundleName).AssetBundleLoader.ResLoader.LoadAssetAsync(resName,
                    (tmpObj, progress) => {
                        loadingCallBack(tmpObj, progress);
                        if (progress >= 1)
                        {
                            AddBundleRes(bundleName, tmpObj);
                        }
                    })
                );
            }
        }

        /// <summary>
        /// 异步加载资源
        /// </summary>
        public static void LoadAssetAnync<T>(string bundleName, string resName, Action<T, float> loadingCallBack) where T : Object
        {
            // Delegates to the untyped overload; the as-cast gives the callback null when the
            // asset has another type.
            LoadAssetAnync(bundleName, resName, (tmpObj, progress) =>
            {
                loadingCallBack(tmpObj as T, progress);
            });
        }

        /// <summary>
        /// 异步加载全部
        /// </summary>
        public static void LoadAllAssetsAsync(string bundleName, Action<Object[], float> loadingCallBack) {
            // Always appends the suffix, like LoadAsset.
            bundleName += ".ld";

            if (loadingCallBack == null)
                return;

            if (IsLoadAssetBundle(bundleName)) {
                Instance.StartCoroutine(
                    _loadHelper[bundleName].AssetBundleLoader.ResLoader.LoadAllAssetAsync((tmpObj, progress) => {
                        loadingCallBack(tmpObj, progress);
                        if (progress >= 1) {
                            AddBundleRes(bundleName, tmpObj);
                        }
                    }));
            } else {
                Instance.StartCoroutine(
                    LoadAssetBundle(bundleName).AssetBundleLoader.ResLoader.LoadAllAssetAsync((tmpObj, progress) => {
                            loadingCallBack(tmpObj, progress);
                            if (progress >= 1) {
                                AddBundleRes(bundleName, tmpObj);
                            }
                        }));
            }
        }

        /// <summary>
        /// 卸载资源对应的Bundle包
        /// </summary>
        public static void UnLoadAsset(params Object[] objs) {
            // Each object is matched by name in every bundle's cache and released only from the
            // first bundle whose cached object is that same instance; a bundle left with nothing
            // cached is then unloaded.
            if (_bundleResHelper.Count <= 0) return;

            foreach (Object one in objs) {
                foreach (KeyValuePair<string, SAssetBundleObjects> item in _bundleResHelper) {
                    Object tmp = item.Value.GetResObj(one.name);
                    if (tmp != null) {
                        Log.Error("UnLoadAsset:" + tmp + " --- " + one);
                        if (item.Value.GetResObj(one.name) == one) {
                            item.Value.ReleaseResObj(one.name);
                            if (item.Value.ResCount <= 0) {
                                // Cache keys carry ".ld", so it is cut off before UnLoadBundle
                                // appends it again, e.g. "hero.ld" becomes "hero".
                                UnLoadBundle(item.Key.Substring(0, item.Key.Length - ".ld".Length));
                            }
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 卸载指定AssetBundle资源
        /// </summary>
        public static void UnLoadAssetBundleRes(string bundleName, string resName) {
            // Takes the bare bundle name; releasing the last cached object of the bundle also
            // unloads the bundle.
            if (!_bundleResHelper.ContainsKey(bundleName + ".ld")) return;

            SAssetBundleObjects tmpObj = _bundleResHelper[bundleName + ".ld"];
            tmpObj.ReleaseResObj(resName);
            if (tmpObj.ResCount <= 0) {
                UnLoadBundle(bundleName);
            }
        }

        /// <summary>
        /// 卸载bundle
        /// </summary>
        public static void UnLoadBundle(string bundleName) {
            // Takes the bare name and appends ".ld", as the keys in _loadHelper carry the suffix.
            if (_loadHelper.Count <= 0) return;
            bundleName = bundleName + ".ld";
            if (!IsLoadAssetBundle(bundleName)) return;

            SAssetBundleRelationManager tmpResManager = _loadHelper[bundleName];
            // Dependencies are read again from the manifest rather than from the list stored in
            // the relation manager.
            string[] dependences = Instance._manifestHelper[bundleName].GetAllDependencies(bundleName);

            for (int i = 0; i < dependences.Length; i++) {
                // Each dependency loses this bundle as one reference; RemoveReference disposes its
                // loader when the list empties, and it is then dropped from both dictionaries.
                _loadHelper[dependences[i]].RemoveReference(bundleName);
                if (_loadHelper[dependences[i]].ReferBundleList.Count <= 0) {
                    _loadHelper.Remove(dependences[i]);
                    _bundleResHelper.Remove(dependences[i]); // 其资源已随bundle卸载
                }
            }

            // Disposes this bundle's own loader after its dependencies have been handled.
            tmpResManager.AssetBundleLoader.Dispose();

            _loadHelper.Remove(bundleName);
            if (_bundleResHelper.ContainsKey(bundleName))
                _bundleResHelper[bundleName].ReleaseAllResObj();
            _bundleResHelper.Remove(bundleName);            
            // Frees assets that no longer have any references after the bundle is gone.
            Resources.UnloadUnusedAssets(); // 释放缓存
        }

        /// <summary>
        /// 卸载所有AssetBundle
        /// </summary>
        public static void UnLoadAllAssetBundle() {
            // Does nothing if no bundle was ever loaded, which also leaves the manifest caches in
            // place.
            if (_loadHelper.Count <= 0) return;

            foreach (KeyValuePair<string, SAssetBundleRelationManager> item in _loadHelper) {
                item.Value.AssetBundleLoader.Dispose();
            }

            _loadHelper.Clear();
            _bundleResHelper.Clear();

            // manifest才是自定义打包的时候存储依赖关系的信息
            Instance._manifestHelper.Clear();
            // With both manifest maps empty, loading anything again needs LoadManifestAsset first.
            _manifestDict.Clear();
            Resources.UnloadUnusedAssets(); // 释放缓存
            // Forces a managed collection after the assets are released.
            GC.Collect();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            UnLoadAllAssetBundle();
            // After the manager's own loaders are disposed, Unity unloads every remaining bundle,
            // and with true also the objects loaded from them.
            AssetBundle.UnloadAllAssetBundles(true); // 释放ab包
        }

        /// <summary>
        /// Keyed by manifest path, so each manifest is parsed at most once.
        /// </summary>
        static Dictionary<string, SAssetBundleManifestLoader> _manifestDict = new Dictionary<string, SAssetBundleManifestLoader>();

        /// <summary>
        /// Every bundle loaded directly or as a dependency, keyed by full name with suffix.
        /// </summary>
        static Dictionary<string, SAssetBundleRelationManager> _loadHelper = new Dictionary<string, SAssetBundleRelationManager>();

        /// <summary>
        /// An entry appears only after some asset from that bundle has been loaded through this
        /// manager.
        /// </summary>
        static Dictionary<string, SAssetBundleObjects> _bundleResHelper = new Dictionary<string, SAssetBundleObjects>();  //bundle -- 存储该bundle中所有资源

        /// <summary>
        /// Per instance, unlike the other maps, so static methods reach it through Instance.
        /// </summary>
        private Dictionary<string, SAssetBundleManifestLoader> _manifestHelper = new Dictionary<string, SAssetBundleManifestLoader>();  // bundleName -- 包含该bundle中所有资源的 清单
        /// <summary>
        /// 资源Bundle包
        /// </summary>
        public static string AssetBundlePath = "";
        /// <summary>
        /// 资源Bundle包名
        /// </summary>
        public string ResManifestName = "";

        /// <summary>
        /// Uses the app file path unless SetAssetBundlePath set one before Awake; the platform
        /// folder name also serves as the manifest path.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();            
            if (string.IsNullOrEmpty(AssetBundlePath))
                AssetBundlePath = SPathTools.GetAppFilePath(); // 从外部目录加载资源

            ResManifestName = SPathTools.GetPlatformFolderName(UnityEngine.Application.platform);
            LoadManifestAsset(ResManifestName);
        }

        /// <summary>
        /// 设置AssetBundle路径
        /// </summary>
        public static void SetAssetBundlePath(string path)
        {
            // A null or empty path is ignored and the previous one kept.
            if (!string.IsNullOrEmpty(path))
            {
                AssetBundlePath = path;
                Log.Debug("AssetBundle Path: " + path);
            }            
        }
    }
}
