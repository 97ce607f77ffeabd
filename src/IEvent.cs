/*
 * Declares a keyed event contract in which listeners taking zero to four generic arguments are
 * added or removed under an object key. Matching Dispatch overloads take the same key and argument
 * count.
 */
using System;

namespace XXEngine
{
    /// <summary>
    /// 事件接口
    /// </summary>
    public interface IEvent
    {
        /// <summary>
        /// The key is typed as object, so any value, such as an enum member or a string, can name
        /// an event.
        /// </summary>
        void AddListener(object key, Action handler);

        void AddListener<T>(object key, Action<T> handler);

        void AddListener<T, U>(object key, Action<T, U> handler);

        void AddListener<T, U, V>(object key, Action<T, U, V> handler);

        void AddListener<T, U, V, W>(object key, Action<T, U, V, W> handler);

        void RemvoeListener(object key, Action handler);

        void RemvoeListener<T>(object key, Action<T> handler);

        void RemvoeListener<T, U>(object key, Action<T, U> handler);

        void RemvoeListener<T, U, V>(object key, Action<T, U, V> handler);

        void RemvoeListener<T, U, V, W>(object key, Action<T, U, V, W> handler);

        void Dispatch(object key);

        void Dispatch<T>(object key, T t);

        void Dispatch<T, U>(object key, T t, U u);

        void Dispatch<T, U, V>(object key, T t, U u, V v);

        void Dispatch<T, U, V, W>(object key, T t, U u, V v, W w);
    }
}
