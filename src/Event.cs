/*
 * Keeps, for each event key, a list of delegates and calls them on dispatch. Every AddListener
 * overload funnels into _AddListener and every RemvoeListener overload into _RemoveListener, so
 * the typed forms differ only in the delegate shape they accept. Each Dispatch overload walks a
 * copy from _Dispatch and casts every delegate to its own shape. So all listeners under one key
 * must share the shape that key is dispatched with, or the cast throws InvalidCastException.
 */
using System;
using System.Collections.Generic;

namespace XXEngine
{
    public class Event : IEvent
    {
        public delegate void EventHandler(params object[] args);

        /// <summary>
        /// Keys are compared with their own Equals and GetHashCode. Delegates run in the order they
        /// were added, and nothing blocks duplicates, so a handler added twice runs twice per
        /// dispatch.
        /// </summary>
        readonly Dictionary<object, List<Delegate>> EventBuffer = new Dictionary<object, List<Delegate>>();

        /// <summary>
        /// 添加监听事件
        /// </summary>
        /// <param name="key">key 指定事件的名称</param>
        /// <param name="handler">Handler  参数为object[]对象，不限数量</param>
        public void AddListener(object key, EventHandler handler)
        {
            _AddListener(key, handler);
        }

        public void AddListener(object key, Action handler)
        {
            _AddListener(key, handler);
        }

        public void AddListener<T>(object key, Action<T> handler)
        {
            _AddListener(key, handler);
        }
        public void AddListener<T, U>(object key, Action<T, U> handler)
        {
            _AddListener(key, handler);
        }
        public void AddListener<T, U, V>(object key, Action<T, U, V> handler)
        {
            _AddListener(key, handler);
        }
        public void AddListener<T, U, V, W>(object key, Action<T, U, V, W> handler)
        {
            _AddListener(key, handler);
        }

        /// <summary>
        /// A null handler is logged and dropped; the first handler for a key creates that key's
        /// list.
        /// </summary>
        private void _AddListener(object key, Delegate handler)
        {
            if (handler != null)
            {
                if (!EventBuffer.ContainsKey(key))
                {
                    var newList = new List<Delegate>() { handler };
                    EventBuffer.Add(key, newList);
                }
                else {
                    EventBuffer[key].Add(handler);
                }
            }
            else
            {
                Log.Error("Add Listener Is Null..." + key);
            }
        }
        /// <summary>
        /// 移除监听事件
        /// </summary>
        /// <param name="key">key 指定事件的名称</param>
        /// <param name="handler">Handler</param>
        public void RemvoeListener(object key, Action handler)
        {
            _RemoveListener(key, handler);
        }

        public void RemvoeListener<T>(object key, Action<T> handler)
        {
            _RemoveListener(key, handler);
        }

        public void RemvoeListener<T, U>(object key, Action<T, U> handler)
        {
            _RemoveListener(key, handler);
        }

        public void RemvoeListener<T, U, V>(object key, Action<T, U, V> handler)
        {
            _RemoveListener(key, handler);
        }

        public void RemvoeListener<T, U, V, W>(object key, Action<T, U, V, W> handler)
        {
            _RemoveListener(key, handler);
        }

        /// <summary>
        /// Unlike the typed overloads, this one logs every call at critical level before removing.
        /// </summary>
        public void RemvoeListener(object key, Delegate handler)
        {
            Log.Critical("RemvoeListener key: " + key);
            _RemoveListener(key, handler);
        }

        /// <summary>
        /// Removal uses delegate equality and List.Remove drops one occurrence. The key itself is
        /// deleted only when its list is already empty on entry: removing the last handler leaves
        /// an empty list under the key, and only a further remove for that key deletes it. A null
        /// handler returns with no log.
        /// </summary>
        private void _RemoveListener(object key, Delegate handler) {
            if (handler != null)
            {
                if (EventBuffer.ContainsKey(key))
                {
                    if (EventBuffer[key].Count > 0) {
                        EventBuffer[key].Remove(handler);
                    }
                    else
                    {
                        EventBuffer.Remove(key);
                    }
                }
                else
                {
                    Log.Warning("The Key Is Non-Exist In Delegate List..." + key);
                }
            }
        }

        /// <summary>
        /// 触发监听事件
        /// </summary>
        /// <param name="key">key 指定事件的名称</param>
        /// <param name="args">不限定数量事件参数属性</param>
        public void Dispatch(object key, params object[] args)
        {
            // Every listener gets the same args array, so a listener that changes its elements
            // changes what later listeners see.
            foreach (var handler in _Dispatch(key))
            {
                ((EventHandler)handler).Invoke(args);
            }
        }

        /// <summary>
        /// A call with only a key binds here, not to the params form, because C# prefers a method
        /// usable without expanding params; listeners for such a key must be Action.
        /// </summary>
        public void Dispatch(object key)
        {
            foreach (var handler in _Dispatch(key))
            {
                ((Action)handler).Invoke();
            }
        }

        /// <summary>
        /// With one to four arguments the matching generic overload beats the params form, and T is
        /// inferred from the argument's static type, so Dispatch(key, 5) only suits an
        /// Action&lt;int&gt; listener.
        /// </summary>
        public void Dispatch<T>(object key, T t)
        {
            foreach (var handler in _Dispatch(key))
            {
                ((Action<T>)handler).Invoke(t);
            }
        }
        public void Dispatch<T, U>(object key, T t, U u)
        {
            foreach (var handler in _Dispatch(key))
            {
                ((Action<T, U>)handler).Invoke(t, u);
            }
        }
        public void Dispatch<T, U, V>(object key, T t, U u, V v)
        {
            foreach (var handler in _Dispatch(key))
            {
                ((Action<T, U, V>)handler).Invoke(t, u, v);
            }
        }
        public void Dispatch<T, U, V, W>(object key, T t, U u, V v, W w)
        {
            foreach (var handler in _Dispatch(key))
            {
                ((Action<T, U, V, W>)handler).Invoke(t, u, v, w);
            }
        }
        /// <summary>
        /// Copying the list lets handlers add or remove listeners during dispatch without breaking
        /// the loop; a missing key logs a warning and yields nothing.
        /// </summary>
        private IEnumerable<Delegate> _Dispatch(object key)
        {
            List<Delegate> handleList = new List<Delegate>();
            if (EventBuffer.ContainsKey(key))
            {
                handleList = new List<Delegate>(EventBuffer[key]);
            }
            else {
                Log.Warning("This event key is not exist: " + key);
            }
            return handleList;
        }
    }
}
