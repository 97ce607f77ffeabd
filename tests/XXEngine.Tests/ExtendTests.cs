/*
 * Tests the extension methods on vectors, transforms, strings and GameObjects. They cover angles,
 * the nearest-transform search, hex colors, child creation and cloning, sibling order, hiding and
 * clearing children, and finding buttons, texts and components by name through nested children.
 * Objects made in a test are destroyed and a frame is stepped at the end, because destruction
 * takes effect during the step and all tests share the scene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace XXEngine.Tests
{
    public class ExtendTests
    {
        [Fact]
        public void AnglesNearestAndColors()
        {
            // A direction along +x gives 90 and one along -x gives 270, so the angle covers the
            // whole turn instead of folding back past 180.
            Assert.Equal(90f, Vector3.zero.Angle360(1, 0), 3);
            Assert.Equal(270f, Vector3.zero.Angle360(-1, 0), 3);

            var self = new GameObject("self").transform;
            var near = new GameObject("near").transform;
            var far = new GameObject("far").transform;
            near.position = new Vector3(1, 0, 0);
            far.position = new Vector3(5, 0, 0);
            var list = new List<Transform> { far, self, near, null };
            // self is in the list at distance 0, and so is a null entry; neither is returned.
            // near, at distance 1, beats far at distance 5.
            Assert.Same(near, self.GetNearest(list));
            // With 0.5 as the second argument the result is null, since near is 1 away.
            Assert.Null(self.GetNearest(list, 0.5f));

            Color c = "FF8000".ConvertToColor();
            // FF gives 1, 80 gives 128/255 and 00 gives 0; with six digits the alpha is 1.
            Assert.Equal((1f, 128 / 255f, 0f, 1f), (c.r, c.g, c.b, c.a));
            foreach (var t in list) if (t != null) Object.Destroy(t.gameObject);
            Engine.Step();
        }

        [Fact]
        public void ChildrenAreCreatedAndAdaptedToTheirParent()
        {
            var root = new GameObject("root");
            root.transform.position = new Vector3(3, 3, 3);
            var child = root.CreateLocalEmptyChild("child");
            Assert.Same(root.transform, child.transform.parent);
            // The child sits at its parent's origin even though root is at (3, 3, 3), so its
            // position is set in local space.
            Assert.Equal(Vector3.zero, child.transform.localPosition);
            Assert.Equal(Vector3.one, child.transform.localScale);

            var ui = new GameObject("ui");
            ui.AddComponent<RectTransform>();
            var uiChild = ui.CreateLocalEmptyChild("uiChild");
            // Under a parent that has a RectTransform, the new child gets one too.
            Assert.NotNull(uiChild.GetRectTransform());

            var prefab = new GameObject("prefab");
            var sprite = new Sprite();
            prefab.AddComponent<Image>().sprite = sprite;
            prefab.CreateLocalEmptyChild("inner");
            var copy = root.CreateLocalChildByPrefab(prefab);
            // The clone keeps the prefab's name and carries its Image sprite and its child
            // "inner"; a null prefab gives null.
            Assert.Equal("prefab", copy.name);
            Assert.Same(sprite, copy.GetComponent<Image>().sprite);
            Assert.NotNull(copy.transform.Find("inner"));
            Assert.Null(root.CreateLocalChildByPrefab(null));

            var camera = root.AddChildComponent<Camera>();
            Assert.Equal("Camera", camera.name);
            Assert.Same(root.transform, camera.transform.parent);

            ui.CreateLocalEmptyChild("last");
            uiChild.SetOverIndex();
            // uiChild was index 0 before "last" was added; SetOverIndex moves it to the end, which
            // is index 1.
            Assert.Same(uiChild.transform, ui.transform.GetChild(1));

            root.HideAllChild();
            Assert.False(copy.activeSelf);
            root.ClearAllChild();
            // Children removed by ClearAllChild are only gone after a frame, hence the step before
            // counting.
            Engine.Step();
            Assert.Equal(0, root.transform.childCount);
            Object.Destroy(root);
            Object.Destroy(ui);
            Object.Destroy(prefab);
            Engine.Step();
        }

        [Fact]
        public void NestedButtonsAndNamedChildrenAreFound()
        {
            var root = new GameObject("root");
            var button = root.CreateLocalEmptyChild("Group").CreateLocalEmptyChild("Btn_Ok");
            button.AddComponent<Button>();
            var label = button.CreateLocalEmptyChild("Label");
            label.AddComponent<Text>();
            var clicked = new List<GameObject>();

            // A single call on root reaches Btn_Ok two levels down, and the callback receives the
            // button's GameObject.
            root.SetBtnOnClickListener(clicked.Add);
            button.GetComponent<Button>().onClick.Invoke();

            Assert.Equal(new[] { button }, clicked);
            Assert.Same(label, root.GetChildByName("Label"));
            Assert.Same(button.GetComponent<Button>(), root.GetButtonByName("Btn_Ok"));
            Assert.NotNull(root.transform.GetTextByName("Label"));
            Assert.True(label.IsExistComponent(typeof(Text)));
            // Text matches "Graphic" by name, so the name of a base type is accepted; "Button" is
            // not on the label.
            Assert.True(label.transform.IsExistComponent("Graphic"));
            Assert.False(label.IsExistComponent("Button"));
            Assert.Null(root.transform.GetChildByName("None"));
            Object.Destroy(root);
            Engine.Step();
        }
    }
}
