/*
 * Static extension methods let any object add, remove and dispatch listeners on one shared Event
 * instance, which does the actual storing and calling. Every AddListener call also records its key
 * and handler under the calling object in EventInfoDict, so the parameterless RemvoeListener(obj)
 * can later find that object's handlers and remove them from the shared Event. The typed
 * RemvoeListener overloads go straight to the shared Event and do not touch that record. Dispatch
 * ignores the calling object; the key alone picks the listeners.
 */
using System;
using System.Collections.Generic;

namespace XXEngine
{
    public static class EventControl
    {
        public readonly static Event Instance;
        /// <summary>
        /// Maps each owner object to every key and handler pair it added, in order. Adding the same
        /// pair twice stores two entries.
        /// </summary>
        static Dictionary<object, List<EventInfo>> EventInfoDict = new Dictionary<object, List<EventInfo>>();
        private class EventInfo
        {
            public object key;
            public Delegate handler;
        }
        static EventControl()
        {
            Instance = new Event();
        }
        /// <summary>
        /// Each AddListener overload registers on the shared Event first and then records the pair
        /// under obj, so the bulk removal can find it later.
        /// </summary>
        public static void AddListener(this object obj, object key, Event.EventHandler handler)
        {
            Instance.AddListener(key, handler);
            AddDict(obj, key, handler);
        }

        public static void AddListener(this object obj, object key, Action handler)
        {
            Instance.AddListener(key, handler);
            AddDict(obj, key, handler);
        }

        public static void AddListener<T>(this object obj, object key, Action<T> handler)
        {
            Instance.AddListener<T>(key, handler);
            AddDict(obj, key, handler);
        }
        public static void AddListener<T, U>(this object obj, object key, Action<T, U> handler)
        {
            Instance.AddListener<T, U>(key, handler);
            AddDict(obj, key, handler);
        }
        public static void AddListener<T, U, V>(this object obj, object key, Action<T, U, V> handler)
        {
            Instance.AddListener<T, U, V>(key, handler);
            AddDict(obj, key, handler);
        }
        public static void AddListener<T, U, V, W>(this object obj, object key, Action<T, U, V, W> handler)
        {
            Instance.AddListener<T, U, V, W>(key, handler);
            AddDict(obj, key, handler);
        }

        /// <summary>
        /// Creates the owner's list on its first registration and appends to it afterwards.
        /// </summary>
        static void AddDict(object obj, object key, Delegate handler)
        {
            EventInfo eventinfo = new EventInfo();
            eventinfo.key = key;
            eventinfo.handler = handler;
            if (EventInfoDict.ContainsKey(obj))
            {
                EventInfoDict[obj].Add(eventinfo);
            }
            else
            {
                List<EventInfo> list = new List<EventInfo>();
                list.Add(eventinfo);
                EventInfoDict.Add(obj, list);
            }
        }


        public static void RemvoeListener(this object obj, object key, Action handler)
        {
            Instance.RemvoeListener(key, handler);
        }
        public static void RemvoeListener<T>(this object obj, object key, Action<T> handler)
        {
            Instance.RemvoeListener<T>(key, handler);
        }
        public static void RemvoeListener<T, U>(this object obj, object key, Action<T, U> handler)
        {
            Instance.RemvoeListener<T, U>(key, handler);
        }
        public static void RemvoeListener<T, U, V>(this object obj, object key, Action<T, U, V> handler)
        {
            Instance.RemvoeListener<T, U, V>(key, handler);
        }
        public static void RemvoeListener<T, U, V, W>(this object obj, object key, Action<T, U, V, W> handler)
        {
            Instance.RemvoeListener<T, U, V, W>(key, handler);
        }
        /// <summary>
        /// Passes each stored pair back to the shared Event with its original key and delegate. An
        /// owner that never added a listener is skipped.
        /// </summary>
        public static void RemvoeListener(this object obj)
        {
            if (EventInfoDict.ContainsKey(obj))
            {
                foreach (var item in EventInfoDict[obj])
                {
                    Instance.RemvoeListener(item.key, item.handler);
                }
                EventInfoDict.Remove(obj);
            }
        }


        /// <summary>
        /// obj only enables the extension-call syntax. Every Dispatch overload forwards the key and
        /// arguments to the shared Event unchanged.
        /// </summary>
        public static void Dispatch(this object obj, object key, params object[] args)
        {
            Instance.Dispatch(key, args);
        }

        public static void Dispatch(this object obj, object key)
        {
            Instance.Dispatch(key);
        }

        public static void Dispatch<T>(this object obj, object key, T t)
        {
            Instance.Dispatch<T>(key, t);
        }
        public static void Dispatch<T, U>(this object obj, object key, T t, U u)
        {
            Instance.Dispatch<T, U>(key, t, u);
        }
        public static void Dispatch<T, U, V>(this object obj, object key, T t, U u, V v)
        {
            Instance.Dispatch<T, U, V>(key, t, u, v);
        }
        public static void Dispatch<T, U, V, W>(this object obj, object key, T t, U u, V v, W w)
        {
            Instance.Dispatch<T, U, V, W>(key, t, u, v, w);
        }
    }
}
