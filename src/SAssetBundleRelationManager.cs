/*
 * Per-bundle record kept by SAssetBundleManager: it owns the bundle's SAssetBundleLoader, the
 * names of bundles this one needs (SetDependences) and the names of bundles that requested it
 * (ReferBundleList). The manager adds a reference each time another bundle loads this one as a
 * dependency and removes it when that bundle unloads. RemoveReference disposes the loader once the
 * reference list is empty.
 */
using UnityEngine;
using System.Collections.Generic;

namespace XXEngine {
    /// <summary>
    /// AssetBundle依赖管理器
    /// </summary>
    public class SAssetBundleRelationManager {
        /// <summary>
        /// 依赖当前bundle的资源Bundle集合
        /// </summary>
        List<string> _dependenceBundleList;
        /// <summary>
        /// 引用（用到）的包集合
        /// </summary>
        public List<string> ReferBundleList { get; private set; }
        /// <summary>
        /// Asset资源加载器
        /// </summary>
        public SAssetBundleLoader AssetBundleLoader { get; private set; }
        /// <summary>
        /// 当前的Bundle包名
        /// </summary>
        public string BundleName { get; private set; }
        /// <summary>
        /// Bundle是否已经加载完成
        /// </summary>
        public bool IsBundleLoadFinish { get; private set; }

        public SAssetBundleRelationManager(string bundleName) {
            _dependenceBundleList = new List<string>();
            ReferBundleList = new List<string>();
            BundleName = bundleName;
            IsBundleLoadFinish = false;
            // The loader is created here, but the manager starts the actual load.
            AssetBundleLoader = new SAssetBundleLoader(bundleName);
        }

        /// <summary>
        /// Bundle加载完成
        /// </summary>
        public void BundleFinish(string bundleName) {
            // The argument is ignored; the shown manager calls this only from its async load path,
            // so a bundle loaded synchronously keeps the flag false.
            IsBundleLoadFinish = true;
        }

        // 添加依赖bundle列表
        public void AddReference(string bundleName) {
            // Duplicates are kept, so each reference has to be removed separately.
            ReferBundleList.Add(bundleName);
        }

        // 获取依赖列表
        public List<string> GerReference() {
            return ReferBundleList;
        }

        // 移除依赖关系 ，当依赖关系数量为0的时候，卸载当前AB包
        public bool RemoveReference(string bundleName) {
            if (ReferBundleList.Contains(bundleName)) {
                // Removes one occurrence; an unknown name changes nothing but still leads to
                // disposal when the list is already empty.
                ReferBundleList.Remove(bundleName);
            }
            if (ReferBundleList.Count <= 0) {
                AssetBundleLoader.Dispose();
                return true;
            }
            return false;
        }

        // 设置依赖数组
        public void SetDependences(string[] dependences) {
            // Appends, so calling this twice keeps both sets of names.
            if (dependences.Length > 0)
                _dependenceBundleList.AddRange(dependences);
        }

        // 获取依赖数组
        public List<string> GetDependence() {
            return _dependenceBundleList;
        }

        // 移除依赖数组一个元素
        public void RemoveDependence(string bundleName) {
            for (int i = 0; i < _dependenceBundleList.Count; i++) {
                if (bundleName.Equals(_dependenceBundleList[i])) {
                    // 当前的BundleName 依赖于 _dependenceBundleList[i]
                    _dependenceBundleList.RemoveAt(i);
                    break;
                }
            }
        }
    }
}
