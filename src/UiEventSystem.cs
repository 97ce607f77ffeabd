/*
 * On Awake, unless an EventSystem already exists under the scene's UiRoot, adds an EventSystem and
 * a StandaloneInputModule here and renames the object "EventSystem"; otherwise both properties
 * stay null.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace XXEngine
{
    [ExecuteInEditMode]
    public class UiEventSystem : MonoBehaviour
    {
        public EventSystem EventSystem { get; private set; }
        public StandaloneInputModule StandaloneInputModule { get; private set; }

        private void Awake()
        {
            UiRoot.uiRoot = FindObjectOfType<UiRoot>();
            if (UiRoot.uiRoot.gameObject.GetComponentInChildren<EventSystem>() != null) return;

            EventSystem = gameObject.AddComponent<EventSystem>();
            StandaloneInputModule = gameObject.AddComponent<StandaloneInputModule>();
            gameObject.name = "EventSystem";
        }
    }

}
