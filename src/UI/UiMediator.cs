/*
 * Base for UI mediators. On Awake it caches the UiPanel on the same GameObject as Panel, or null
 * if there is none.
 */
using UnityEngine;

namespace XXEngine.UI
{
    /// <summary>
    /// ui仲裁器
    /// </summary>
    public class UiMediator : MonoBehaviour
    {
        public UiPanel Panel { get; private set; }
    
        protected virtual void Awake()
        {
            Panel = gameObject.GetComponent<UiPanel>();
        }
    }
}
