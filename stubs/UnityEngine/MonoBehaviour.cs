// Stand-in for the Unity engine: MonoBehaviour, its messages, invokes and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Component
    {
        static readonly Dictionary<string, MethodInfo> s_Methods = new Dictionary<string, MethodInfo>();

        internal bool m_Awoken;
        internal bool m_Enabled;

        public void Invoke(string methodName, float time)
        {
            EngineLoop.AddInvoke(this, methodName, time, -1f);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            EngineLoop.AddInvoke(this, methodName, time, repeatRate);
        }

        public void CancelInvoke()
        {
            EngineLoop.CancelInvoke(this);
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return EngineLoop.StartCoroutine(this, routine);
        }

        internal void SendActivation(bool active)
        {
            if (active)
            {
                if (!m_Awoken)
                {
                    m_Awoken = true;
                    SendMessage("Awake");
                }
                if (!m_Enabled && !m_Destroyed)
                {
                    m_Enabled = true;
                    SendMessage("OnEnable");
                }
            }
            else if (m_Enabled)
            {
                m_Enabled = false;
                SendMessage("OnDisable");
            }
        }

        /// <summary>
        /// Calls the parameterless method of that name, private or not, as the engine's messages do.
        /// </summary>
        internal void SendMessage(string methodName)
        {
            MethodInfo method = FindMethod(GetType(), methodName);
            if (method == null) return;
            try
            {
                method.Invoke(this, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        static MethodInfo FindMethod(Type type, string methodName)
        {
            string key = type.FullName + "." + methodName;
            lock (s_Methods)
            {
                if (s_Methods.TryGetValue(key, out MethodInfo found)) return found;
                for (Type t = type; found == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    found = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                s_Methods[key] = found;
                return found;
            }
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal bool m_Done;
    }

    /// <summary>
    /// Done after two frames, or when its task ends.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        readonly int m_Frame = EngineLoop.frameCount;
        internal System.Threading.Tasks.Task m_Task;

        /// <summary>
        /// With no task, this is done after a fixed two frames whatever the work; Unity ends an
        /// operation when its real work is done.
        /// </summary>
        public bool isDone
        {
            get { return m_Task != null ? m_Task.IsCompleted : EngineLoop.frameCount - m_Frame >= 2; }
        }

        public float progress
        {
            // Progress goes 0, 0.5, then 1 by frame, or stays 0 until a task ends; Unity reports
            // the work's own progress.
            get { return isDone ? 1f : m_Task != null ? 0f : (EngineLoop.frameCount - m_Frame) * 0.5f; }
        }
    }
}
