/*
 * Gives each subclass T one shared instance. Instance returns the cached one, else the first T
 * found in the scene, else adds T to a new GameObject named after the type. Awake caches whichever
 * T wakes, keeps its GameObject across scene loads and registers it with
 * UnitySingleBuffer.AddSingle.
 */
using UnityEngine;

namespace XXEngine
{
    /// <summary>
    /// Unity单例: Instance finds the live T, or makes a GameObject with one.
    /// </summary>
    public class UnitySingleton<T> : MonoBehaviour where T : UnitySingleton<T>
    {
        private static T m_Instance = null;

        public static T Instance
        {
            get
            {
                if (m_Instance == null)
                    m_Instance = FindObjectOfType<T>();

                if (m_Instance == null)
                    m_Instance = new GameObject(typeof(T).Name).AddComponent<T>();

                return m_Instance;
            }
        }

        protected virtual void Awake()
        {
            m_Instance = (T)this;
            DontDestroyOnLoad(gameObject);
            UnitySingleBuffer.AddSingle(this);
        }

        protected virtual void OnDestroy()
        {
        }
    }
}
