/*
 * Lets a panel add panel type T to a new child made by UnityExtend.CreateLocalEmptyChild.
 */
namespace XXEngine.UI
{
    /// <summary>
    /// ui面板
    /// </summary>
    public class UiPanel : UiComponent
    {
        public T NewChildPanel<T>(string name) where T : UiPanel
        {
            return UnityExtend.CreateLocalEmptyChild(gameObject, name).AddComponent<T>();
        }
    }
}
