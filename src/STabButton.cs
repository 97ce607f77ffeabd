/*
 * Keeps tab buttons highlighted one per group. Each STabButton records its normal sprite and its
 * highlighted sprite-state sprite on Awake, then registers in a shared static list. On click,
 * every registered button with the same GroupId is reset to its normal sprite, and the clicked one
 * is then set to its highlight sprite. The list is static, so it outlives scenes until Clear is
 * called.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace XXEngine
{
    public class STabButtonGroup
    {
        private static List<STabButton> _tabButtonBuffer = new List<STabButton>();
    
        public static void AddTabButton(STabButton btn)
        {
            if (!_tabButtonBuffer.Contains(btn))
                _tabButtonBuffer.Add(btn);
        }
    
        public static void SetGroupToNormal(int groupId)
        {
            // Unity's overloaded == treats destroyed objects as null, so this drops buttons whose
            // objects are gone before their Btn is read.
            _tabButtonBuffer.RemoveAll(btn => btn == null); // 移除已销毁的按钮
            foreach (var stButton in _tabButtonBuffer)
            {
                if (stButton.GroupId == groupId)
                {
                    stButton.Btn.image.sprite = stButton.NormalSprite;
                }
            }
        }
    
        public static void Clear()
        {
            _tabButtonBuffer.Clear();
        }
    }

    public class STabButton : MonoBehaviour
    {
        public int GroupId = 0;
        public Button Btn;
        public Sprite NormalSprite;
        public Sprite HighSprite;

        private void Awake()
        {
            Btn = gameObject.GetComponent<Button>() == null ? gameObject.AddComponent<Button>() : gameObject.GetComponent<Button>();
            Btn.transition = Selectable.Transition.SpriteSwap;

            // Both sprites are captured once here, so later changes to the Button's sprites do not
            // reach the group reset.
            NormalSprite = Btn.image.sprite;
            HighSprite   = Btn.spriteState.highlightedSprite;

            Btn.onClick.AddListener(() =>
            {
                STabButtonGroup.SetGroupToNormal(GroupId);
                Btn.image.sprite = HighSprite;
            });

            STabButtonGroup.AddTabButton(this);
        }
    }
}
