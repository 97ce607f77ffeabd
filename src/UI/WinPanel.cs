/*
 * Empty UiPanel subclass that PanelRoot creates as the "Win" child panel.
 */
namespace XXEngine.UI
{
    public class WinPanel : UiPanel
    {
    }
}
