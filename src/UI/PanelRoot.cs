/*
 * On Awake, creates Win, Pop and Tips child panels and publishes them as static properties. If
 * several PanelRoot instances wake, the last one awakened owns these properties.
 */
using UnityEngine;

namespace XXEngine.UI
{
    /// <summary>
    /// ui面板管理类
    /// </summary>
    public class PanelRoot : UiPanel
    {
        public static UiPanel WinPanel { get; private set; }  //窗口面板
        public static UiPanel PopPanel { get; private set; }  //弹出面板
        public static UiPanel TipsPanel { get; private set; } //提示面板

        protected override void Awake()
        {
            base.Awake();

            WinPanel  = NewChildPanel<WinPanel>("Win");
            PopPanel  = NewChildPanel<PopPanel>("Pop");
            TipsPanel = NewChildPanel<TipsPanel>("Tips");
        }
    }
}
