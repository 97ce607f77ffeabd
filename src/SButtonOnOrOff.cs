/*
 * Two-state toggle button. On Awake it reuses or adds a Button, turns off its visual transition,
 * and finds the ON and OFF child objects. It then shows the child matching On. Each click flips On
 * and swaps which child is active. Because of ExecuteInEditMode, Awake also runs in the editor.
 */
using UnityEngine;
using UnityEngine.UI;

namespace XXEngine
{
    /// <summary>
    /// ON/OFF 按钮
    /// </summary>
    [ExecuteInEditMode]
    public class SButtonOnOrOff : MonoBehaviour
    {
        public Button Btn;
        public GameObject OnObj;
        public GameObject OffObj;
        public bool On = true;
        
        void Awake()
        {
            // Transition None leaves all state visuals to the ON and OFF children.
            Btn                = gameObject.GetComponent<Button>() == null ? gameObject.AddComponent<Button>() : gameObject.GetComponent<Button>();
            Btn.transition     = Selectable.Transition.None;
            Btn.onClick.AddListener(BtnClick);
            
            // Three spellings are tried in order. If none exists, onTr stays null and reading
            // .gameObject fails, so a child with one of these names is required. The same applies
            // to OFF below.
            var onTr  = transform.Find("ON"); if(onTr == null) { onTr = transform.Find("On"); } if (onTr == null) { onTr = transform.Find("on"); } OnObj = onTr.gameObject;
            var offTr = transform.Find("OFF"); if(offTr == null) { offTr = transform.Find("Off"); } if (offTr == null) { offTr = transform.Find("off"); } OffObj = offTr.gameObject;
            
            Active(On);
        }

        private void BtnClick()
        {
            On = !On;

            Active(On);
        }

        /// <summary>
        /// Exactly one of the two objects is active after this call. It can also be called directly
        /// to set the state without changing On.
        /// </summary>
        public void Active(bool state)
        {
            if (state)
            {
                OnObj.SetActive(true);
                OffObj.SetActive(false);
            }
            else
            {
                OnObj.SetActive(false);
                OffObj.SetActive(true);
            }
        }
    }
}
