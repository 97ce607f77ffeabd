/*
 * Empty UiPanel subclass that PanelRoot creates as the "Pop" child panel.
 */
namespace XXEngine.UI
{
    public class PopPanel : UiPanel
    {
    }
}
