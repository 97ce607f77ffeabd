/*
 * Cache of the objects loaded from one bundle, keyed by lower-cased resource name so lookups
 * ignore case. SAssetBundleManager adds objects as they load and checks ResCount to decide when a
 * bundle has nothing left cached and can be unloaded. Releasing one object by name or reference
 * calls Resources.UnloadUnusedAssets, while ReleaseAllResObj only empties the map.
 */
using UnityEngine;
using System.Collections.Generic;
namespace XXEngine
{
    /// <summary>
    /// AssetBundle 加载的资源存储
    /// </summary>
    public class SAssetBundleObjects
    {
        private Dictionary<string, Object> _objHelper = null;
        public SAssetBundleObjects()
        {
            _objHelper = new Dictionary<string, Object>();
        }
        // 是否已经加载资源
        public bool IsLoadRes(string resName)
        {
            // Lower-cases the query, so "Hero" and "hero" find the same entry.
            return _objHelper.ContainsKey(resName.ToLower());
        }
        // 添加资源
        public void AddResObj(string resName, Object tmpObj)
        {
            resName = resName.ToLower();
            // A second object with the same name, in any case, is ignored and the first one kept.
            if (IsLoadRes(resName)) {
                return;
            } else {
                _objHelper.Add(resName, tmpObj);
            }
        }
        // 释放资源
        public void ReleaseResObj(string resName)
        {
            resName = resName.ToLower();
            if (_objHelper.ContainsKey(resName)) {
                _objHelper.Remove(resName);
                Resources.UnloadUnusedAssets(); // 释放缓存
            } else {
                Log.Warning("release object name is not exit == " + resName);
            }
        }
        // 释放资源
        public void ReleaseResObj(Object obj)
        {
            // Removing a name that is not cached changes nothing here, unlike the string overload,
            // which logs a warning.
            _objHelper.Remove(obj.name.ToLower());
            Resources.UnloadUnusedAssets(); // 释放缓存
        }
        // 释放所有资源
        public void ReleaseAllResObj()
        {
            _objHelper.Clear();
        }
        // 获取资源
        public Object GetResObj(string resName)
        {
            resName = resName.ToLower();
            if (_objHelper.ContainsKey(resName))
                return _objHelper[resName];
            else
                return null;
        }
        // 获取所有资源
        public List<Object> GetAllResObjs() {
            List<Object> allResList = new List<Object>();
            foreach (var item in _objHelper) {
                allResList.Add(item.Value);
            }
            return allResList;
        }

        public List<T> GetAllResObjs<T>() where T : Object
        {
            List<T> allResList = new List<T>();
            foreach (var item in _objHelper)
            {
                // Filters by runtime type, so objects of other types are left out.
                if (item.Value is T) allResList.Add((T)item.Value);
            }
            return allResList;
        }

        // 获取资源个数
        public int ResCount {
            get {
                return _objHelper.Count;
            }
        }
    }
}
