/*
 * On Awake, unless a Canvas already exists under the scene's UiRoot, adds Canvas, CanvasScaler and
 * GraphicRaycaster here. It sets them to render through the UiCamera's camera and scale against a
 * 1280×720 reference. Set reads that camera, so a UiCamera under the root must already have run
 * its Awake, which UiRoot ensures by adding the camera child first.
 */
using UnityEngine;
using UnityEngine.UI;

namespace XXEngine
{
    [ExecuteInEditMode]
    public class UiCanvas : MonoBehaviour
    {
        public Canvas Canvas { get; private set; }
        public CanvasScaler CanvasScaler { get; private set; }

        private void Awake()
        {
            UiRoot.uiRoot = FindObjectOfType<UiRoot>();
            if (UiRoot.uiRoot.gameObject.GetComponentInChildren<Canvas>() != null) return;

            Canvas = gameObject.AddComponent<Canvas>();
            CanvasScaler = gameObject.AddComponent<CanvasScaler>();
            gameObject.AddComponent<GraphicRaycaster>();
            Set();
        }

        private void Set()
        {
            Canvas.renderMode = RenderMode.ScreenSpaceCamera;
            CanvasScaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            CanvasScaler.screenMatchMode = CanvasScaler.ScreenMatchMode.MatchWidthOrHeight;
            // Layer 5 is Unity's built-in UI layer, the one UiCamera culls to.
            gameObject.layer = 5;
            SetRanderCamera(UiRoot.uiRoot.GetComponentInChildren<UiCamera>().Camera);
            SetReferenceResolution(new Vector2(1280, 720));
        }

        public UiCanvas SetReferenceResolution(Vector2 vector2)
        {
            // A zero vector is ignored, keeping the current reference resolution.
            if (!vector2.Equals(default(Vector2)))
            {
                CanvasScaler.referenceResolution = vector2;
            }
            return this;
        }

        public UiCanvas SetRanderCamera(Camera camera)
        {
            Canvas.worldCamera = camera;
            return this;
        }

    }

}
