/*
 * UI base component. On Awake it hands BtnClick to UnityExtend.SetBtnOnClickListener for this
 * object, then walks the whole child hierarchy depth-first. Each child whose name prefix, the text
 * before the first underscore, matches a known tag is indexed in UIComponents under its full name,
 * pointing to the matching component. Subclasses override BtnClick and read widgets from the
 * dictionary by name, such as "Lab_Title".
 */
using System;
using System.Collections.Generic;
using XXEngine;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace XXEngine.UI
{
    /// <summary>
    /// UI组件
    /// </summary>
    public class UiComponent : MonoBehaviour
    {
        /// <summary>
        /// UIComponent缓存dictionary
        /// key - componentname, value - componentobject
        /// uicomponents like : Text_Tip
        /// </summary>
        public Dictionary<string, UnityEngine.Object> UIComponents = new Dictionary<string, UnityEngine.Object>();
    
        protected virtual void Awake()
        {
            UnityExtend.SetBtnOnClickListener(gameObject, BtnClick);

            AssignObject(gameObject, UIComponents);
        }
    
        public virtual void BtnClick(GameObject btn){}
        
        private void AddUiComponent(UnityEngine.Object component, Dictionary<string, UnityEngine.Object> dict)
        {
            // This is null when the prefix names a component the child lacks, such as "Btn_Ok"
            // without a Button. Such children are skipped without a warning.
            if(component == null) return;
            
            // The key is the object's full name. The first entry found in depth-first order is
            // kept, and later duplicates only log a warning.
            if(dict.ContainsKey(component.name))
            {
                Log.Warning("UiComponent name is repeat..." + component.name);
            }
            else
            {
                dict.Add(component.name, component);
            }
        }
    
        private void AssignObject(GameObject o, Dictionary<string, UnityEngine.Object> dict)
        {
            for(int i = 0; i < o.transform.childCount; i++)
            {
                var tr = o.transform.GetChild(i);
                // Only the first segment is checked, so "Btn_Ok_Big" has the prefix "Btn".
                // Prefixes are case-sensitive. A name without an underscore is not registered, but
                // its children are still visited.
                string[] str = tr.name.Split('_');

                if (str.Length > 1)
                {
                    // "Tr" and "Obj" register the Transform or GameObject itself, so these never
                    // produce null.
                    if(str[0] == "Tr")
                        AddUiComponent(tr, dict);

                    if(str[0] == "RectTr")
                        AddUiComponent(tr.GetComponent<RectTransform>(), dict);
                        
                    if(str[0] == "Obj")
                        AddUiComponent(tr.gameObject, dict);
                    
                    if(str[0] == "Btn")
                        AddUiComponent(tr.GetComponent<Button>(), dict);
                    
                    if(str[0] == "Lab")
                        AddUiComponent(tr.GetComponent<Text>(), dict);
                    
                    if(str[0] == "Img")
                        AddUiComponent(tr.GetComponent<Image>(), dict);
                    
                    if(str[0] == "RawImg")
                        AddUiComponent(tr.GetComponent<RawImage>(), dict);
                    
                    if(str[0] == "Input")
                        AddUiComponent(tr.GetComponent<InputField>(), dict);

                    if(str[0] == "Slider")
                        AddUiComponent(tr.GetComponent<Slider>(), dict);
                    
                    if(str[0] == "ScrlRect")
                        AddUiComponent(tr.GetComponent<ScrollRect>(), dict);
                    
                    if(str[0] == "Scrlbar")
                        AddUiComponent(tr.GetComponent<Scrollbar>(), dict);
                    
                    if(str[0] == "Tgl")
                        AddUiComponent(tr.GetComponent<Toggle>(), dict);
                }
                // Recursion covers every descendant, including those under registered children.
                // Each parent is registered before its own descendants.
                AssignObject(tr.gameObject, dict);
            }
        }
    }
}
