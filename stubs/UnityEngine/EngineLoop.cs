// Stand-in for the Unity engine: the frame. Step is the one member that the engine has not: the
// host calls it each frame to advance the clock and run Starts, invokes, coroutines and destroys.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public static class EngineLoop
    {
        class InvokeEntry
        {
            public MonoBehaviour Owner;
            public string Method;
            public float Due;
            public float Rate;
            public int Frame = -1;
        }

        class Routine
        {
            public MonoBehaviour Owner;
            public IEnumerator Body;
            public Coroutine Handle = new Coroutine();
            public Func<bool> Ready;
            public bool EndOfFrame;
            public int Frame;
        }

        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> PendingStart = new List<MonoBehaviour>();
        static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        static readonly List<Routine> s_Routines = new List<Routine>();
        static readonly List<Object> s_Destroys = new List<Object>();
        static bool s_InFrame;
        static bool s_InEndOfFrame;

        internal static float time;
        internal static int frameCount;

        /// <summary>
        /// A thread-pool callback's exception is logged and the program goes on, as in the engine.
        /// </summary>
        [ModuleInitializer]
        internal static void Init()
        {
            try
            {
                ExceptionHandling.SetUnhandledExceptionHandler(e => { Debug.LogException(e); return true; });
            }
            catch (InvalidOperationException)
            {
            }
        }

        /// <summary>
        /// Advances the clock and runs one frame.
        /// </summary>
        public static void Step(float seconds)
        {
            // Unlike a Unity frame, a Step sends no Update, LateUpdate or FixedUpdate messages;
            // behaviours get only Start, invokes, coroutines and destroys.
            time += seconds;
            frameCount++;
            s_InFrame = true;
            foreach (MonoBehaviour b in PendingStart.ToArray())
            {
                if (b.m_Destroyed) PendingStart.Remove(b);
                else if (b.m_Awoken && b.gameObject.activeInHierarchy)
                {
                    PendingStart.Remove(b);
                    b.SendMessage("Start");
                }
            }
            RunInvokes();
            RunRoutines(false);
            s_InEndOfFrame = true;
            RunRoutines(true);
            s_InEndOfFrame = false;
            s_InFrame = false;
            while (s_Destroys.Count > 0)
            {
                Object[] due = s_Destroys.ToArray();
                s_Destroys.Clear();
                foreach (Object obj in due) DestroyNow(obj);
            }
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float rate)
        {
            s_Invokes.Add(new InvokeEntry { Owner = owner, Method = method, Due = time + delay, Rate = rate });
        }

        internal static void CancelInvoke(MonoBehaviour owner)
        {
            s_Invokes.RemoveAll(e => ReferenceEquals(e.Owner, owner));
        }

        /// <summary>
        /// Each due invoke fires once a frame, in the order of its due time.
        /// </summary>
        static void RunInvokes()
        {
            while (true)
            {
                InvokeEntry next = null;
                foreach (InvokeEntry e in s_Invokes)
                {
                    if (e.Due <= time && e.Frame != frameCount && (next == null || e.Due < next.Due)) next = e;
                }
                if (next == null) return;
                next.Frame = frameCount;
                next.Due += next.Rate;
                if (next.Owner == null || next.Rate < 0) s_Invokes.Remove(next);
                if (next.Owner != null) next.Owner.SendMessage(next.Method);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator body)
        {
            Routine r = new Routine { Owner = owner, Body = body };
            s_Routines.Add(r);
            Advance(r);
            return r.Handle;
        }

        static void Advance(Routine r)
        {
            bool more;
            try
            {
                more = r.Body.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (!more)
            {
                r.Handle.m_Done = true;
                s_Routines.Remove(r);
                return;
            }
            object current = r.Body.Current;
            r.Ready = null;
            r.EndOfFrame = current is WaitForEndOfFrame;
            r.Frame = r.EndOfFrame && s_InFrame && !s_InEndOfFrame ? frameCount : frameCount + 1;
            if (current is WaitForSeconds wait)
            {
                float until = time + wait.m_Seconds;
                r.Ready = () => time >= until;
            }
            else if (current is AsyncOperation op) r.Ready = () => op.isDone;
            else if (current is WWW www) r.Ready = () => www.isDone;
            else if (current is Coroutine co) r.Ready = () => co.m_Done;
            else if (current is IEnumerator inner)
            {
                Coroutine nested = StartCoroutine(r.Owner, inner);
                r.Ready = () => nested.m_Done;
            }
        }

        static void RunRoutines(bool endOfFrame)
        {
            foreach (Routine r in s_Routines.ToArray())
            {
                if (r.Owner == null || !r.Owner.gameObject.activeInHierarchy)
                {
                    s_Routines.Remove(r);
                    continue;
                }
                if (r.EndOfFrame == endOfFrame && frameCount >= r.Frame && (r.Ready == null || r.Ready())) Advance(r);
            }
        }

        internal static void Destroy(Object obj)
        {
            if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed.");
                return;
            }
            if (obj != null && !s_Destroys.Contains(obj)) s_Destroys.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject go)
            {
                if (go.transform.parent != null) go.transform.parent.m_Children.Remove(go.transform);
                DestroyTree(go);
            }
            else if (obj is Component c)
            {
                DestroyComponent(c);
                c.gameObject.m_Components.Remove(c);
            }
            else obj.m_Destroyed = true;
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Transform child in go.transform) DestroyTree(child.gameObject);
            foreach (Component c in go.m_Components.ToArray()) DestroyComponent(c);
            go.m_Destroyed = true;
            Objects.Remove(go);
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour b && b.m_Awoken)
            {
                b.SendActivation(false);
                b.SendMessage("OnDestroy");
                CancelInvoke(b);
            }
            c.m_Destroyed = true;
        }
    }
}
