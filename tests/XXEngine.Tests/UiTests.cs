/*
 * Tests the UI layer. UiManager builds the UI root with its camera, canvas, scaler, event system
 * and the Win, Pop and Tips panels, and fits the design size to the screen. Panels collect child
 * components by name prefix and route button clicks to BtnClick. The tests also cover tabs, on-off
 * buttons, sprite and effect animation, building effects from files, and pointer shortcuts. Done
 * destroys objects and steps a frame, so they are gone before the next test.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using XXEngine.UI;
using Xunit;

namespace XXEngine.Tests
{
    /// <summary>
    /// A panel that records the name of each button routed to BtnClick.
    /// </summary>
    public class TestPanel : UiPanel
    {
        public List<string> Clicked = new List<string>();

        public override void BtnClick(GameObject btn)
        {
            Clicked.Add(btn.name);
        }
    }

    public class UiTests
    {
        /// <summary>
        /// Creates a named child and adds each given component type to it.
        /// </summary>
        static GameObject Child(GameObject parent, string name, params System.Type[] components)
        {
            var go = parent.CreateLocalEmptyChild(name);
            foreach (var type in components) go.AddComponent(type);
            return go;
        }

        static void Done(params GameObject[] objects)
        {
            foreach (var go in objects) Object.Destroy(go);
            Engine.Step();
        }

        [Fact]
        public void UiManagerBuildsTheRootAndSwitchesOffAnOldOne()
        {
            // Cleared first so UiManager builds its root fresh while Old is already in the scene.
            UnitySingleBuffer.Clear();
            Engine.Step();
            var old = new GameObject("Old").AddComponent<UiRoot>();

            var root = UiManager.Instance.UiRoot;

            // The UiRoot that was already present is switched off when the manager creates its
            // own.
            Assert.False(old.gameObject.activeSelf);
            Camera camera = root.UiCamera.Camera;
            // 1 << 5 is 32, so the camera draws only layer 5, the layer the canvas is put on. It
            // clears depth only and has depth 10.
            Assert.Equal((CameraClearFlags.Depth, 1 << 5, 10f), (camera.clearFlags, camera.cullingMask, camera.depth));
            Canvas canvas = root.UiCanvas.Canvas;
            Assert.Equal((RenderMode.ScreenSpaceCamera, 5), (canvas.renderMode, canvas.gameObject.layer));
            Assert.Same(camera, canvas.worldCamera);
            CanvasScaler scaler = root.UiCanvas.CanvasScaler;
            Assert.Equal(CanvasScaler.ScaleMode.ScaleWithScreenSize, scaler.uiScaleMode);
            Assert.Equal(new Vector2(1280, 720), scaler.referenceResolution);
            Assert.NotNull(root.UIEventSystem.EventSystem);
            Assert.NotNull(root.UIEventSystem.StandaloneInputModule);
            Assert.Same(root.UiCanvas.transform, PanelRoot.WinPanel.transform.parent);
            Assert.Equal(new[] { "Win", "Pop", "Tips" }, new UiPanel[] { PanelRoot.WinPanel, PanelRoot.PopPanel, PanelRoot.TipsPanel }.Select(p => p.name));
            Assert.IsType<RectTransform>(PanelRoot.PopPanel.transform);
            Done(old.gameObject);
        }

        /// <summary>
        /// Design size 1280x720 against each screen. At 1920x1080 the aspect is the same, so it
        /// stays 1280x720 with match 1. At 1024x768 the screen is narrower: width stays 1280 and
        /// height becomes 1280 * 768 / 1024 = 960, with match 0. At 1080x1920, height becomes 1280
        /// * 1920 / 1080 ≈ 2275.56, with match 0.
        /// </summary>
        [Theory]
        [InlineData(1920, 1080, 1280f, 720f, 1f)]
        [InlineData(1024, 768, 1280f, 960f, 0f)]
        [InlineData(1080, 1920, 1280f, 2275.5557f, 0f)]
        public void SetSizeFitsTheDesignSizeToTheScreen(int width, int height, float x, float y, float match)
        {
            Screen.SetResolution(width, height, false);

            UiManager.SetSize(new Vector2(1280, 720));

            Assert.Equal(new Vector2(x, y), UiManager.FixedSize);
            Assert.Equal(match, UiManager.Instance.UiRoot.UiCanvas.CanvasScaler.matchWidthOrHeight);
            // The resolution is static, so the default is set again.
            Screen.SetResolution(1280, 720, false);
        }

        [Fact]
        public void ComponentsAreCollectedByNameAndButtonsReachBtnClick()
        {
            var go = new GameObject("Panel");
            Child(go, "Btn_Ok", typeof(Button));
            Child(go, "Lab_Title", typeof(Text));
            Child(go, "Img_Icon", typeof(Image));
            Child(go, "RawImg_Bg", typeof(RawImage));
            Child(go, "Input_Name", typeof(InputField));
            Child(go, "Slider_Volume", typeof(Slider));
            Child(go, "ScrlRect_List", typeof(ScrollRect));
            Child(go, "Scrlbar_Bar", typeof(Scrollbar));
            Child(go, "Tgl_Sound", typeof(Toggle));
            Child(go, "Tr_Anchor");
            Child(go, "RectTr_Area", typeof(RectTransform));
            var group = Child(go, "Obj_Group");
            Child(group, "Btn_Close", typeof(Button));
            Child(group, "Lab_Title", typeof(Text));

            TestPanel panel = null;
            // Components are collected while AddComponent runs, which is why the duplicate warning
            // is captured here.
            string log = Engine.Logged(() => panel = go.AddComponent<TestPanel>());

            // Twelve direct children plus Btn_Close inside Obj_Group make 13. The second Lab_Title
            // is reported and not added again.
            Assert.Contains("UiComponent name is repeat...Lab_Title", log);
            var types = panel.UIComponents.ToDictionary(p => p.Key, p => p.Value.GetType());
            // The name prefix decides what is stored: Btn_ a Button, Lab_ a Text, Tr_ the
            // Transform, RectTr_ the RectTransform, and Obj_ the GameObject itself.
            Assert.Equal(typeof(Button), types["Btn_Ok"]);
            Assert.Equal(typeof(Text), types["Lab_Title"]);
            Assert.Equal(typeof(Image), types["Img_Icon"]);
            Assert.Equal(typeof(RawImage), types["RawImg_Bg"]);
            Assert.Equal(typeof(InputField), types["Input_Name"]);
            Assert.Equal(typeof(Slider), types["Slider_Volume"]);
            Assert.Equal(typeof(ScrollRect), types["ScrlRect_List"]);
            Assert.Equal(typeof(Scrollbar), types["Scrlbar_Bar"]);
            Assert.Equal(typeof(Toggle), types["Tgl_Sound"]);
            Assert.Equal(typeof(Transform), types["Tr_Anchor"]);
            Assert.Equal(typeof(RectTransform), types["RectTr_Area"]);
            Assert.Equal(typeof(GameObject), types["Obj_Group"]);
            Assert.Equal(13, types.Count);

            ((Button)panel.UIComponents["Btn_Ok"]).onClick.Invoke();
            ((Button)panel.UIComponents["Btn_Close"]).onClick.Invoke();
            // Buttons at either depth are routed to BtnClick with their own GameObject.
            Assert.Equal(new[] { "Btn_Ok", "Btn_Close" }, panel.Clicked);
            // A UiMediator added later finds the panel on the same object.
            Assert.Same(panel, go.AddComponent<UiMediator>().Panel);
            Done(go);
        }

        [Fact]
        public void APanelMadeFromAPrefabCollectsItsOwnChildren()
        {
            var prefab = new GameObject("Prefab");
            Child(prefab, "Btn_Ok", typeof(Button));
            Child(prefab, "Lab_Name", typeof(Text));
            var original = prefab.AddComponent<TestPanel>();
            var root = new GameObject("Root");

            var copy = root.CreateLocalChildByPrefab(prefab).GetComponent<TestPanel>();
            var ok = copy.transform.Find("Btn_Ok").GetComponent<Button>();
            ok.onClick.Invoke();

            // The copy holds its own Btn_Ok and Lab_Name, in child order, while the prefab's panel
            // keeps the prefab's. Clicking the copy's button reaches only the copy's BtnClick.
            Assert.Equal(new Object[] { ok, copy.transform.Find("Lab_Name").GetComponent<Text>() }, copy.UIComponents.Values);
            Assert.Equal(new Object[] { prefab.transform.Find("Btn_Ok").GetComponent<Button>(), prefab.transform.Find("Lab_Name").GetComponent<Text>() }, original.UIComponents.Values);
            Assert.Equal(new[] { "Btn_Ok" }, copy.Clicked);
            Assert.Empty(original.Clicked);
            Done(prefab, root);
        }

        /// <summary>
        /// A tab whose Image shows name-normal and whose Button's highlighted sprite is name-high,
        /// so the shown sprite's name tells the tab's state.
        /// </summary>
        static STabButton Tab(string name)
        {
            var go = new GameObject(name);
            go.AddComponent<Image>().sprite = new Sprite { name = name + "-normal" };
            go.AddComponent<Button>().spriteState = new SpriteState { highlightedSprite = new Sprite { name = name + "-high" } };
            return go.AddComponent<STabButton>();
        }

        [Fact]
        public void TabClickHighlightsItAndResetsItsGroup()
        {
            var a = Tab("a");
            var b = Tab("b");
            var c = Tab("c");
            c.GroupId = 2;
            // c is in group 2, so the clicks on a and b, in the default group, do not reset it.
            c.Btn.onClick.Invoke();

            a.Btn.onClick.Invoke();
            b.Btn.onClick.Invoke();

            // Clicking b highlights it and puts a, in the same group, back to its normal sprite.
            Assert.Equal(new[] { "a-normal", "b-high", "c-high" }, new[] { a, b, c }.Select(t => t.Btn.image.sprite.name));

            // a destroyed tab of the group is no longer touched
            Image gone = c.Btn.image;
            Done(c.gameObject);
            a.GroupId = 2;
            a.Btn.onClick.Invoke();
            // After c is destroyed and a moves to group 2, clicking a leaves c's image as it was.
            Assert.Equal("c-high", gone.sprite.name);
            // Group membership is static, and Clear removes it for later tests.
            STabButtonGroup.Clear();
            Done(a.gameObject, b.gameObject);
        }

        [Fact]
        public void OnOffButtonTogglesItsChildren()
        {
            var go = new GameObject("Switch");
            var on = Child(go, "ON");
            var off = Child(go, "Off");
            var button = go.AddComponent<SButtonOnOrOff>();
            // On start ON is shown and Off hidden; each click swaps them, and Active(false) shows
            // Off.
            Assert.Equal((true, false), (on.activeSelf, off.activeSelf));

            button.Btn.onClick.Invoke();
            Assert.Equal((false, true), (on.activeSelf, off.activeSelf));
            button.Btn.onClick.Invoke();
            Assert.Equal((true, false), (on.activeSelf, off.activeSelf));
            button.Active(false);
            Assert.Equal((false, true), (on.activeSelf, off.activeSelf));
            Done(go);
        }

        [Fact]
        public void SpriteAnimationShowsTheFramesThenCallsBack()
        {
            SResources.Mode = LoadMode.Resources;
            var go = new GameObject("Anim");
            var image = go.AddComponent<Image>();
            var anim = go.AddComponent<SpriteAnimation>();
            anim.count = 3;
            int finished = 0;
            var shown = new List<string>();

            // Frames holds sprites 1, 2 and 3, with 0.25 seconds per frame. The five steps show 1,
            // 2, 3, then 1 again, where it stays, and the callback runs once.
            anim.Set("Frames", 1f, 0.25f, () => finished++);
            anim.Play();
            for (int i = 0; i < 5; i++)
            {
                Engine.Step(1, 0.25f);
                shown.Add(image.sprite.name);
            }
            Assert.Equal(new[] { "1", "2", "3", "1", "1" }, shown);
            Assert.Equal(1, finished);

            var started = new GameObject("Started");
            var startedImage = started.AddComponent<Image>();
            var auto = started.AddComponent<SpriteAnimation>();
            // Set up through its fields only, without Set or Play, it starts by itself; two
            // 0.25-second steps reach frame 2.
            auto.ResPath = "Frames";
            auto.count = 3;
            auto.JiangeTime = 0.25f;
            auto.DelayTime = 10f;
            Engine.Step(2, 0.25f);
            Assert.Equal("2", startedImage.sprite.name);
            Done(go, started);
        }

        static GameObject Effect(params string[] children)
        {
            var go = new GameObject("Effect");
            foreach (string n in children) go.CreateLocalEmptyChild(n);
            return go;
        }

        static string Visible(GameObject go)
        {
            // Concatenates the indices of the active children, so "0" means only the first one is
            // shown.
            return string.Concat(Enumerable.Range(0, go.transform.childCount).Where(i => go.transform.GetChild(i).gameObject.activeSelf));
        }

        [Fact]
        public void EffectAnimationShowsOneChildAtATime()
        {
            var loop = Effect("a", "b", "c");
            var once = Effect("a", "b", "c");
            loop.AddComponent<EffectAnimation>();
            once.AddComponent<EffectAnimation>().animationType = EffectAnimation.AnimationType.Once;
            var seen = new List<string>();

            for (int i = 0; i < 4; i++)
            {
                seen.Add(Visible(loop) + Visible(once));
                Engine.Step(1, 0.1f);
            }
            // Each 0.1-second step moves to the next child: the looping effect goes 0, 1, 2, 0,
            // and the Once effect stops on 2.
            Assert.Equal(new[] { "00", "11", "22", "02" }, seen);

            // Disabling the object resets it to the first child and CurFrame 0, and stepping while
            // it is inactive does not advance it.
            loop.SetActive(false);
            Assert.Equal("0", Visible(loop));
            Assert.Equal(0, loop.GetComponent<EffectAnimation>().CurFrame);
            Engine.Step(2, 0.1f);
            Assert.Equal("0", Visible(loop));
            Done(loop, once);
        }

        [Theory]
        [InlineData(KCreateEffect.EffectType.Image)]
        [InlineData(KCreateEffect.EffectType.rawImage)]
        public void CreateEffectBuildsAChildForEachFile(KCreateEffect.EffectType type)
        {
            var go = new GameObject("Effects");
            go.AddComponent<RectTransform>();
            var effect = go.AddComponent<KCreateEffect>();
            effect.effectType = type;
            // The builder is reached through the one non-public instance method marked
            // ContextMenu; Single fails if there is none or more than one.
            var menu = typeof(KCreateEffect).GetMethods(BindingFlags.Instance | BindingFlags.NonPublic).Single(m => m.GetCustomAttribute<ContextMenu>() != null);

            menu.Invoke(effect, null);
            // The second run logs no error, and after both runs there is still one child.
            string log = Engine.Logged(() => menu.Invoke(effect, null));

            Assert.DoesNotContain("Error:", log);
            Assert.Equal(1, go.transform.childCount);
            var dir = go.transform.Find("effect_fire");
            // effect_fire gets one child per file, named f1 and f2, sorted so the check does not
            // depend on child order.
            Assert.Equal(new[] { "f1", "f2" }, Enumerable.Range(0, dir.childCount).Select(i => dir.GetChild(i).name).OrderBy(n => n));
            // Image mode sets a sprite named after the file; rawImage mode sets a Texture2D.
            if (type == KCreateEffect.EffectType.Image)
                Assert.Equal("f1", dir.Find("f1").GetComponent<Image>().sprite.name);
            else
                Assert.IsType<Texture2D>(dir.Find("f2").GetComponent<RawImage>().texture);
            Done(go);
        }

        [Fact]
        public void PointerShortcutsReachTheirActions()
        {
            var go = new GameObject("Pointer");
            var got = new List<string>();
            go.OnClick(o => got.Add("click " + o.name));
            go.OnDown(o => got.Add("down"));
            go.OnUp(o => got.Add("up"));
            go.OnEnter(o => got.Add("enter"));
            go.OnExit(o => got.Add("exit"));
            go.OnDrag(d => got.Add("drag " + d));

            // The shortcuts register on the EventTriggerListener that Get returns for go, so
            // calling its handlers directly runs each registered action.
            var listener = EventTriggerListener.Get(go);
            var data = new PointerEventData(null) { delta = new Vector2(2, 3) };
            listener.OnPointerClick(data);
            listener.OnPointerDown(data);
            listener.OnPointerUp(data);
            listener.OnPointerEnter(data);
            listener.OnPointerExit(data);
            listener.OnDrag(data);

            // Click receives the GameObject, and drag receives the event data, whose delta (2, 3)
            // shows in its text.
            Assert.Equal(new[] { "click Pointer", "down", "up", "enter", "exit", "drag (2.0, 3.0)" }, got);
            Done(go);
        }
    }
}
