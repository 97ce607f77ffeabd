// Stand-in for the Unity engine: GameObject, its components and their messages.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        Transform m_Transform;
        bool m_ActiveSelf = true;

        public int layer;

        public GameObject(string name)
        {
            this.name = name;
            m_Transform = new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            EngineLoop.Objects.Add(this);
        }

        public Transform transform
        {
            get { return m_Transform; }
        }

        public bool activeSelf
        {
            get { return m_ActiveSelf; }
        }

        public bool activeInHierarchy
        {
            get { return m_ActiveSelf && (m_Transform.parent == null || m_Transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            if (was != activeInHierarchy) SendActivation(value);
        }

        void SendActivation(bool active)
        {
            foreach (Component c in m_Components.ToArray())
            {
                if (c is MonoBehaviour b) b.SendActivation(active);
            }
            foreach (Transform child in m_Transform)
            {
                if (child.gameObject.m_ActiveSelf) child.gameObject.SendActivation(active);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(RectTransform))
            {
                if (!(m_Transform is RectTransform)) ReplaceTransform(new RectTransform());
                return m_Transform;
            }
            Component c = (Component)Activator.CreateInstance(componentType, true);
            c.m_GameObject = this;
            if (c.NeedsRectTransform && !(m_Transform is RectTransform)) ReplaceTransform(new RectTransform());
            SetSerializedDefaults(c);
            m_Components.Add(c);
            if (c is MonoBehaviour b)
            {
                EngineLoop.PendingStart.Add(b);
                if (activeInHierarchy) b.SendActivation(true);
            }
            return c;
        }

        /// <summary>
        /// As the serializer does: null public strings become "", null public arrays empty.
        /// </summary>
        static void SetSerializedDefaults(Component c)
        {
            foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                if (f.GetValue(c) != null) continue;
                if (f.FieldType == typeof(string)) f.SetValue(c, "");
                else if (f.FieldType.IsArray) f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
            }
        }

        void ReplaceTransform(RectTransform rt)
        {
            Transform old = m_Transform;
            rt.m_GameObject = this;
            rt.m_Parent = old.m_Parent;
            rt.m_Children = old.m_Children;
            rt.localPosition = old.localPosition;
            rt.eulerAngles = old.eulerAngles;
            rt.localScale = old.localScale;
            foreach (Transform child in rt.m_Children) child.m_Parent = rt;
            if (rt.m_Parent != null) rt.m_Parent.m_Children[rt.m_Parent.m_Children.IndexOf(old)] = rt;
            m_Components[m_Components.IndexOf(old)] = rt;
            m_Transform = rt;
            old.m_Destroyed = true;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_Components)
            {
                if (c is T t) return t;
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
            {
                if (type.IsInstanceOfType(c)) return c;
            }
            return null;
        }

        public Component GetComponent(string type)
        {
            foreach (Component c in m_Components)
            {
                for (Type t = c.GetType(); t != null; t = t.BaseType)
                {
                    if (t.Name == type) return c;
                }
            }
            return null;
        }

        public T GetComponentInChildren<T>()
        {
            // The object's own component is returned even while the object is inactive; Unity's
            // GetComponentInChildren finds components only on active GameObjects unless told to
            // include inactive ones.
            T found = GetComponent<T>();
            if (found != null) return found;
            foreach (Transform child in m_Transform)
            {
                if (!child.gameObject.activeInHierarchy) continue;
                found = child.gameObject.GetComponentInChildren<T>();
                if (found != null) return found;
            }
            return default(T);
        }
    }
}
