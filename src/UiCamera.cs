/*
 * On Awake, records the scene's UiRoot in its static field and, unless some Camera already sits
 * under that root, adds a Camera here. It then sets that camera to clear depth only, render only
 * the UI layer and draw at depth 10. The setters return this so calls can chain.
 */
using UnityEngine;

namespace XXEngine
{
    [ExecuteInEditMode]
    public class UiCamera : MonoBehaviour
    {
        public Camera Camera { get; private set; }

        private void Awake()
        {
            UiRoot.uiRoot = FindObjectOfType<UiRoot>();
            // When a Camera already exists, the Camera property stays null.
            if (UiRoot.uiRoot.gameObject.GetComponentInChildren<Camera>() != null) return;

            Camera = gameObject.AddComponent<Camera>();
            Camera.clearFlags = CameraClearFlags.Skybox;

            Set();
        }

        private void Set()
        {
            SetFlag(CameraClearFlags.Depth);
            SetMask("UI");
            SetDepth(10);
        }

        public UiCamera SetFlag(CameraClearFlags flag)
        {
            Camera.clearFlags = flag;
            return this;
        }

        public UiCamera SetMask(string layername)
        {
            Camera.cullingMask = LayerMask.GetMask(layername);
            return this;
        }

        /// <summary>
        /// This overload takes a ready bit mask, not a layer index: 32 selects layer 5.
        /// </summary>
        public UiCamera SetMask(int layer)
        {
            Camera.cullingMask = layer;
            return this;
        }

        public UiCamera SetDepth(int depth)
        {
            Camera.depth = depth;
            return this;
        }
    }
}
