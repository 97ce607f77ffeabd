/*
 * Extension helpers for Unity objects: an angle in degrees, a nearest-transform search, pointer
 * callbacks set through EventTriggerListener, timers that each attach a new STimer, child creation
 * with a transform reset, clearing or hiding children, recursive button binding, name-based child
 * lookup with typed component getters, component checks and hex colour parsing. AddChildComponent
 * goes through CreateLocalEmptyChild into TransformAdapter. Every Get…ByName getter goes through
 * the recursive GetChildByName, so a missing name fails in the GetComponent call on its null
 * result.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace XXEngine
{
    public static class UnityExtend
    {
        ///-----------------Vector3---------------------
        public static float Angle360(this Vector3 v, float a, float b)
        {
            // The receiver vector is not read; the result depends only on a and b, with a as the
            // first Atan2 argument, and lies in [0, 360).
            float radian = Mathf.Atan2(a, b); //返回角度为弧度
            float angle = radian * (180 / Mathf.PI); //转换为角度
            // Negative angles wrap: a = -1, b = 0 gives Atan2 of -90°, returned as 270; a = 1, b =
            // 1 gives 45.
            float res = angle < 0 ? 360 + angle : angle;
            return res;
        }

        ///-----------------Transform---------------------
        /// <summary>
        /// 获取离本对象最近的Transform
        /// </summary>
        /// <param name="limitDis">限制距离</param>
        /// <returns></returns>
        public static Transform GetNearest(this Transform tr, List<Transform> list, float limitDis = 1e9f)
        {
            Transform temp = null;
            // Starts at 1e9 so any real distance wins; on equal distances the earlier list entry
            // is kept. An empty list, or one holding only tr and nulls, returns null.
            float distance = 1e9f;
            //1. 自己与其它所有对象的距离
            foreach (Transform tr2 in list)
            {
                //自己跳过 或者 目标为空 跳过
                if ((tr == tr2) || (tr2 == null)) continue;
                float tempdis = Vector3.Distance(tr.position, tr2.position);
                if (tempdis < distance)
                {
                    distance = tempdis;
                    temp = tr2;
                }
            }
            // The test is strict: with limitDis 5, a nearest object at exactly 5 is returned and
            // one at 6 yields null.
            if (distance > limitDis)
                return null;
            else
                return temp;
        }

        ///------------------------Event Trigger-----------------------------------
        public static void OnClick(this GameObject o, UnityAction<GameObject> action)
        {
            // Each call replaces the previous callback of that kind on the object rather than
            // adding one; a null action leaves the old one in place.
            if(action != null)
                EventTriggerListener.Get(o).onClick = action;
        }

        public static void OnDown(this GameObject o, UnityAction<GameObject> action)
        {
            if (action != null)
                 EventTriggerListener.Get(o).onDown = action;
        }

        public static void OnUp(this GameObject o, UnityAction<GameObject> action)
        {
            if (action != null)
                EventTriggerListener.Get(o).onUp = action;
        }

        public static void OnEnter(this GameObject o, UnityAction<GameObject> action)
        {
            if (action != null)
                EventTriggerListener.Get(o).onEnter = action;
        }

        public static void OnExit(this GameObject o, UnityAction<GameObject> action)
        {
            if (action != null)
                EventTriggerListener.Get(o).onExit = action;
        }

        public static void OnDrag(this GameObject o, UnityAction<Vector2> action)
        {
            if (action != null)
                EventTriggerListener.Get(o).onDrag = (obj, vect2) =>
                {
                    action(vect2);
                };
        }

        /// <summary>
        /// 添加一个定时器,Timer组件
        /// </summary>
        /// <param name="endTime">endTime计时终点</param>
        /// <param name="callBack">callback执行的回调</param>
        public static STimer StartTimer(this GameObject o, float endTime, Action<float> callBack)
        {
            // Every call adds a fresh STimer component, so repeated calls stack timers on the same
            // object; the returned component is the handle to it.
            STimer t = o.AddComponent<STimer>();
            t.StartTimer(endTime, callBack);
            return t;
        }

        public static STimer StartTimer(this GameObject o, float endTime, float jiangeTime, Action<float> callBack)
        {
            STimer t = o.AddComponent<STimer>();
            t.StartTimer(endTime, jiangeTime, callBack);
            return t;
        }

        public static STimer InvokeRepeating(this GameObject o, float delayTime, float jiangeTime, Action callBack)
        {
            STimer t = o.AddComponent<STimer>();
            t.InvokeRepeating(delayTime, jiangeTime, callBack);
            return t;
        }

        public static STimer Invoke(this GameObject o, float delayTime, Action callBack)
        {
            STimer t = o.AddComponent<STimer>();
            t.Invoke(delayTime, callBack);
            return t;
        }

        /// <summary>
        /// 根据物体克隆出一个prefab实例
        /// </summary>
        public static GameObject CreateLocalChildByPrefab(this GameObject o, GameObject prefab)
        {
            GameObject obj = null;
            if (prefab != null)
            {
                // A null prefab returns null without creating anything. The clone is named after
                // the prefab, which drops the "(Clone)" suffix Unity adds, is parented to o and
                // then has its transform reset.
                obj = UnityEngine.Object.Instantiate(prefab);
                obj.name = prefab.name;
                obj.transform.SetParent(o.transform);
                TransformAdapter(obj);
            }
            return obj;
        }

        public static GameObject CreateLocalEmptyChild(this GameObject o, string name)
        {
            GameObject obj = new GameObject(name);
            obj.transform.SetParent(o.transform);
            TransformAdapter(obj);
            return obj;
        }

        public static void SetOverIndex(this GameObject o)
        {
            // Moving to the last sibling index makes it draw over its siblings in Unity UI; the
            // object needs a RectTransform and a parent.
            o.GetComponent<RectTransform>().SetSiblingIndex(o.transform.parent.childCount - 1);
        }

        public static void SetOverIndex(this Transform tr)
        {
            tr.GetComponent<RectTransform>().SetSiblingIndex(tr.parent.childCount - 1);
        }

        public static void TransformAdapter(this GameObject obj)
        {
            // The parent decides the mode, so obj must already be parented. Under a RectTransform
            // parent the child gets a RectTransform if it lacks one, plus zero anchored position
            // and zero sizeDelta; otherwise its local position and world rotation are zeroed.
            // Scale is set to one in both cases.
            if (obj.transform.parent.GetComponent<RectTransform>() != null)
            {
                RectTransform tr = obj.GetRectTransform();
                if (tr == null) tr = obj.AddComponent<RectTransform>();
                tr.anchoredPosition3D = Vector3.zero;
                tr.sizeDelta = Vector2.zero;
            }
            else { //不是UI
                obj.transform.localPosition = Vector3.zero;
                // eulerAngles is the world rotation, so the child ends up unrotated in world space
                // whatever the parent's rotation.
                obj.transform.eulerAngles = Vector3.zero;
            }
            obj.transform.localScale = Vector3.one;
        }

        public static RectTransform GetRectTransform(this GameObject obj)
        {
            return obj.GetComponent<RectTransform>();
        }

        public static RectTransform GetRectTransform(this Transform tr)
        {
            return tr.GetComponent<RectTransform>();
        }

        /// <summary>
        /// 添加一个空子物体并绑定组件
        /// </summary>
        public static T AddChildComponent<T>(this GameObject o) where T : Component
        {
            // The child is named after the type, so AddChildComponent<UiCamera> creates a child
            // called "UiCamera".
            GameObject obj = CreateLocalEmptyChild(o, typeof(T).Name);
            T t = (T)obj.AddComponent(typeof(T));
            return t;
        }

        /// <summary>
        /// 清空所有子物体
        /// </summary>
        public static void ClearAllChild(this GameObject o)
        {
            ClearAllChild(o.transform);
        }

        public static void ClearAllChild(this Transform tr)
        {
            // Destroy takes effect at the end of the frame, so childCount and the indices stay
            // stable during the loop; deactivating first hides each child at once.
            for (int i = 0; i < tr.childCount; i++)
            {
                Transform child = tr.GetChild(i);
                if (child != null)
                {
                    child.gameObject.SetActive(false);
                    UnityEngine.Object.Destroy(child.gameObject);
                }
            }
        }

        public static void HideAllChild(this GameObject o)
        {
            HideAllChild(o.transform);
        }

        public static void HideAllChild(this Transform tr)
        {
            for (int i = 0; i < tr.childCount; i++)
            {
                tr.transform.GetChild(i).gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// 设置按钮事件
        /// </summary>
        public static void SetBtnOnClickListener(this GameObject o, UnityAction<GameObject> action)
        {
            if (action == null) return;
            if (o == null) return;

            // Walks the whole subtree depth-first but does not test o itself. Each Button found
            // gets a new listener added, so calling twice makes every button fire the action
            // twice. The action receives the button's own GameObject.
            for (int i = 0, n = o.transform.childCount; i < n; i++)
            {
                var tr = o.transform.GetChild(i);
                if (tr.GetComponent<UnityEngine.UI.Button>() != null)
                {
                    // tr is declared inside the loop, so each lambda keeps its own button.
                    tr.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => action(tr.gameObject));
                }
                SetBtnOnClickListener(tr.gameObject, action);
            }
        }

        ///------------------------Get Component By Unity Component -----------------------------------

        /// <summary>
        /// 获取对应的ui组件
        /// </summary>
        public static UnityEngine.UI.Text GetTextByName(this GameObject o, string resName)
        {
            // The named child must exist somewhere below o; otherwise GetComponent runs on a null
            // Transform and throws.
            return o.transform.GetChildByName(resName).GetComponent<UnityEngine.UI.Text>();
        }

        public static UnityEngine.UI.Image GetImageByName(this GameObject o, string resName)
        {
            return o.transform.GetChildByName(resName).GetComponent<UnityEngine.UI.Image>();
        }

        public static UnityEngine.UI.RawImage GetRawImageByName(this GameObject o, string resName)
        {
            return o.transform.GetChildByName(resName).GetComponent<UnityEngine.UI.RawImage>();
        }

        public static UnityEngine.UI.Button GetButtonByName(this GameObject o, string resName)
        {
            return o.transform.GetChildByName(resName).GetComponent<UnityEngine.UI.Button>();
        }

        public static UnityEngine.UI.Toggle GetToggleByName(this GameObject o, string resName)
        {
            return o.transform.GetChildByName(resName).GetComponent<UnityEngine.UI.Toggle>();
        }

        public static UnityEngine.UI.Slider GetSliderByName(this GameObject o, string resName)
        {
            return o.transform.GetChildByName(resName).GetComponent<UnityEngine.UI.Slider>();
        }

        public static UnityEngine.UI.Scrollbar GetScrollbarByName(this GameObject o, string resName)
        {
            return o.transform.GetChildByName(resName).GetComponent<UnityEngine.UI.Scrollbar>();
        }

        public static UnityEngine.UI.InputField GetInputFieldByName(this GameObject o, string resName)
        {
            return o.transform.GetChildByName(resName).GetComponent<UnityEngine.UI.InputField>();
        }

        public static UnityEngine.UI.ScrollRect GetScrollRectByName(this GameObject o, string resName)
        {
            return o.transform.GetChildByName(resName).GetComponent<UnityEngine.UI.ScrollRect>();
        }

        public static UnityEngine.UI.Text GetTextByName(this Transform tr, string resName)
        {
            return tr.GetChildByName(resName).GetComponent<UnityEngine.UI.Text>();
        }

        public static UnityEngine.UI.Image GetImageByName(this Transform tr, string resName)
        {
            return tr.GetChildByName(resName).GetComponent<UnityEngine.UI.Image>();
        }

        public static UnityEngine.UI.RawImage GetRawImageByName(this Transform tr, string resName)
        {
            return tr.GetChildByName(resName).GetComponent<UnityEngine.UI.RawImage>();
        }

        public static UnityEngine.UI.Button GetButtonByName(this Transform tr, string resName)
        {
            return tr.GetChildByName(resName).GetComponent<UnityEngine.UI.Button>();
        }

        public static UnityEngine.UI.Toggle GetToggleByName(this Transform tr, string resName)
        {
            return tr.GetChildByName(resName).GetComponent<UnityEngine.UI.Toggle>();
        }

        public static UnityEngine.UI.Slider GetSliderByName(this Transform tr, string resName)
        {
            return tr.GetChildByName(resName).GetComponent<UnityEngine.UI.Slider>();
        }

        public static UnityEngine.UI.Scrollbar GetScrollbarByName(this Transform tr, string resName)
        {
            return tr.GetChildByName(resName).GetComponent<UnityEngine.UI.Scrollbar>();
        }

        public static UnityEngine.UI.InputField GetInputFieldByName(this Transform tr, string resName)
        {
            return tr.GetChildByName(resName).GetComponent<UnityEngine.UI.InputField>();
        }

        public static UnityEngine.UI.ScrollRect GetScrollRectByName(this Transform tr, string resName)
        {
            return tr.GetChildByName(resName).GetComponent<UnityEngine.UI.ScrollRect>();
        }

        public static BoxCollider GetBoxColliderByName(this Transform tr, string resName)
        {
            return tr.GetChildByName(resName).GetComponent<BoxCollider>();
        }

        public static BoxCollider GetBoxCollider(this Transform tr)
        {
            return tr.GetComponent<BoxCollider>();
        }

        ///-------------------Component -----------------------

        public static bool IsExistComponent(this Transform tr, Type type)
        {
            return tr.GetComponent(type) != null;
        }

        /// <summary>
        /// The string form looks a component up by its type name.
        /// </summary>
        public static bool IsExistComponent(this Transform tr, string type)
        {
            return tr.GetComponent(type) != null;
        }

        public static bool IsExistComponent(this GameObject obj, Type type)
        {
            return obj.GetComponent(type) != null;
        }

        public static bool IsExistComponent(this GameObject obj, string type)
        {
            return obj.GetComponent(type) != null;
        }

        ///--------------GameObject-----------------

        public static bool IsNull(this GameObject obj)
        {
            return obj == null;
        }

        public static GameObject GetChildByName(this GameObject obj, string resName)
        {
            // Throws when no child matches, since gameObject is read from a null Transform.
            return obj.transform.GetChildByName(resName).gameObject;
        }

        public static Transform GetChildByName(this Transform transform, string resName)
        {
            // Transform.Find checks direct children and also accepts a slash-separated path such
            // as "Panel/OK". Only when that fails does the search recurse into each child in order
            // and return the first match, so a direct child beats a deeper one of the same name.
            // With no match it returns null.
            Transform objTran = transform.Find(resName);
            if (objTran == null)
            {
                foreach (Transform trans in transform)
                {
                    objTran = trans.GetChildByName(resName);
                    if (objTran != null)
                        return objTran;
                }
            }
            return objTran;
        }

        public static Color ConvertToColor(this string colorString)
        {
            // Expects bare hex digits "RRGGBB"; a leading '#' makes int.Parse throw
            // FormatException. Example: "FF8000" parses to 0xFF8000, giving bytes 255, 128, 0.
            int color = int.Parse(colorString, System.Globalization.NumberStyles.HexNumber);
            Color c = new Color();
            c.a = 255;
            c.r = System.Convert.ToByte((color >> 16) & 255);
            c.g = System.Convert.ToByte((color >> 8) & 255);
            c.b = System.Convert.ToByte((color >> 0) & 255);
            // Channels and alpha are stored as 0–255 and the whole colour is divided by 255, so
            // "FF8000" ends as (1, 0.502, 0, 1), with alpha always 1.
            return c / 255;
        }
    }
}
