/*
 * Root of the UI hierarchy. Awake publishes itself in the static uiRoot and creates a camera
 * child, then a canvas child whose setup reads that camera, or reuses ones found below. It also
 * reuses a scene UiEventSystem or adds a child one. OnEnable and OnDisable keep uiRoot pointing
 * here while enabled and null while disabled.
 */
using UnityEngine;

namespace XXEngine
{
    [ExecuteInEditMode]
    public class UiRoot : MonoBehaviour
    {
        public static UiRoot uiRoot;

        public UiCamera UiCamera { get; private set; }

        public UiCanvas UiCanvas { get; private set; }

        public UiEventSystem UIEventSystem { get; private set; }

        void Awake()
        {
            uiRoot = this;
            // Only the camera is tested; if one exists but no UiCanvas does, UiCanvas ends up
            // null.
            if (gameObject.GetComponentInChildren<UiCamera>() == null)
            {
                UiCamera = gameObject.AddChildComponent<UiCamera>();
                UiCanvas = gameObject.AddChildComponent<UiCanvas>();
            }else {
                UiCamera = gameObject.GetComponentInChildren<UiCamera>();
                UiCanvas = gameObject.GetComponentInChildren<UiCanvas>();
            }

            UIEventSystem = FindObjectOfType<UiEventSystem>() ?? gameObject.AddChildComponent<UiEventSystem>();
        }

        protected virtual void OnEnable()
        {
            uiRoot = this;
        }

        protected virtual void OnDisable()
        {
            uiRoot = null;
        }
    }

}
