/*
 * Turns the pointer events that the EventSystem sends to a GameObject into calls of optional
 * actions. Get returns the listener already on the object or adds one, so repeated calls share a
 * single component, and callers assign onClick and the rest on it. Each handler calls its action
 * with the GameObject that holds the listener; only drags pass extra data, the pointer delta. An
 * action left null makes its event do nothing.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace XXEngine
{
    /// <summary>
    /// 事件监听: hands the pointer events of its GameObject to the actions set on it
    /// </summary>
    public class EventTriggerListener : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, IDragHandler
    {
        /// <summary>
        /// These are plain fields, so assigning replaces any earlier action, while += adds another
        /// to the delegate.
        /// </summary>
        public UnityAction<GameObject> onClick;
        public UnityAction<GameObject> onDown;
        public UnityAction<GameObject> onUp;
        public UnityAction<GameObject> onEnter;
        public UnityAction<GameObject> onExit;
        public UnityAction<GameObject, Vector2> onDrag;

        public static EventTriggerListener Get(GameObject go)
        {
            EventTriggerListener listener = go.GetComponent<EventTriggerListener>();
            if (listener == null) listener = go.AddComponent<EventTriggerListener>();
            return listener;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (onClick != null) onClick(gameObject);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (onDown != null) onDown(gameObject);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (onUp != null) onUp(gameObject);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (onEnter != null) onEnter(gameObject);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (onExit != null) onExit(gameObject);
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (onDrag != null) onDrag(gameObject, eventData.delta);
        }
    }
}
