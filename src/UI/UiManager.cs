/*
 * UI bootstrapper built on UnitySingleton. Awake disables the UiRoot objects found in the scene,
 * creates its own UiRoot child, raises it to y = 100, and attaches a PanelRoot to that root's
 * canvas. SetSize stores the design resolution, sets it on the canvas, and then calls
 * ScreenAdaptive. ScreenAdaptive chooses whether the CanvasScaler matches width or height and
 * computes FixedSize, the design size stretched to the screen's aspect. SetSize must be called
 * after Awake, because it reads UiRoot.
 */
using UnityEngine;

namespace XXEngine.UI
{
    public class UiManager : UnitySingleton<UiManager> 
    {
        /// <summary>
        /// The design resolution, reset to zero in Awake. FixedSize stays zero until SetSize is
        /// called.
        /// </summary>
        private static Vector2 _size = Vector2.zero;
        public static Vector2 FixedSize = Vector2.zero;
        
        public UiRoot UiRoot { get; private set; }
        
        public static UiPanel PanelRoot { get; private set; }

        protected override void Awake()
        {
            base.Awake();

            //先把场景中所有UI禁用掉
            UiRoot[] uis = GameObject.FindObjectsOfType<UiRoot>();
            // This runs before this manager's own UiRoot is created, so only roots already in the
            // scene are disabled.
            foreach (var ui in uis)
            {
                ui.gameObject.SetActive(false);
            }

            _size = Vector2.zero;

            // The y offset separates the UI from objects around the origin.
            UiRoot = UnityExtend.AddChildComponent<UiRoot>(gameObject); //添加和初始化UI
            UiRoot.transform.position = new Vector3(0f, 100f, 0f);          //临时处理:控制UI相机位置，防止UI对象遮挡其他层上的物体

            //添加PanelRoot 结点
            PanelRoot = UiManager.Instance.UiRoot.UiCanvas.gameObject.AddComponent<PanelRoot>();
        }

        public void Init()
        {
        }

        /// <summary>
        /// Sets the size.
        /// </summary>
        /// <param name="size">Size.</param>
        public static void SetSize(Vector2 size)
        {
            UiManager.Instance.Init();
            _size = size; //初始设计分辨率
            UiManager.Instance.UiRoot.UiCanvas.SetReferenceResolution(size);

            //适配
            ScreenAdaptive();
        }

        /// <summary>
        /// 屏幕适配
        /// </summary>
        private static void ScreenAdaptive()
        {
            //窄屏
            if (Screen.height > Screen.width)
            {
                // A portrait design of 720x1280 on a 1080x2340 screen has ratio 2.17, which is
                // above 1.5. FixedSize becomes (720, 1560) and matching is on width. On a
                // 1536x2048 screen the ratio is 1.33, so FixedSize becomes (960, 1280) and
                // matching is on height.
                if (Screen.height * 1.0f / Screen.width > 1.5f)
                {
                    //手机屏幕宽高比 > 1.5， 以宽为基准(三星note 1是 1.430 所以选择手机屏幕比值在1.5之间的参考高度)
                    FixedSize = new Vector2(_size.x, 1f * _size.x * Screen.height / Screen.width);
                    UiManager.Instance.UiRoot.UiCanvas.CanvasScaler.matchWidthOrHeight = 0.0f;
                }
                else
                {
                    //手机屏幕宽高比 <= 1.5， 以高为基准
                    FixedSize = new Vector2(1f * _size.y * Screen.width / Screen.height, _size.y);
                    UiManager.Instance.UiRoot.UiCanvas.CanvasScaler.matchWidthOrHeight = 1.0f;
                }

                Log.Critical("Portrait adaptive...:" + FixedSize);
            }
            //宽屏
            else
            {
                // A square screen also lands in this branch, with ratio 1. A landscape design of
                // 1920x1080 on a 2400x1080 screen has ratio 2.22, so FixedSize becomes (2400,
                // 1080) and matching is on height.
                if (Screen.width * 1.0f / Screen.height > 1.5f)
                {
                    //手机屏幕宽高比 > 1.5， 以高为基准(三星note 1是 1.430 所以选择手机屏幕比值在1.5之间的参考高度)
                    FixedSize = new Vector2(1f * _size.y * Screen.width / Screen.height, _size.y);
                    UiManager.Instance.UiRoot.UiCanvas.CanvasScaler.matchWidthOrHeight = 1.0f;
                }
                else
                {
                    //手机屏幕宽高比 <= 1.5， 以宽为基准
                    FixedSize = new Vector2(_size.x, 1f * _size.x * Screen.height / Screen.width);
                    UiManager.Instance.UiRoot.UiCanvas.CanvasScaler.matchWidthOrHeight = 0.0f;
                }

                Log.Critical("Landscape adaptive...:" + FixedSize);
            }
        }
    }
}
