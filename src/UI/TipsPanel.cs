/*
 * Empty UiPanel subclass that PanelRoot creates as the "Tips" child panel.
 */
namespace XXEngine.UI
{
    public class TipsPanel : UiPanel
    {
    }
}
