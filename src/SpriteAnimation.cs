/*
 * Animates a UI Image by cycling through sprites loaded from ResPath via SResources.LoadAll.
 * Frames are looked up by the names "1", "2", up to count. Set configures the path, timing and
 * callback without starting playback, while Start autoplays when a path is set but no objects are
 * assigned. Each tick shows a frame, advances the index, and adds JiangeTime to CurTime. When
 * CurTime reaches DelayTime, the repeat stops and FinshCallBack runs.
 */
using UnityEngine;
using UnityEngine.UI;

namespace XXEngine
{
    public class SpriteAnimation : MonoBehaviour
    {
        public string ResPath;
        public Object[] _objs;
        public int count = 0;
        public float DelayTime;
        public float JiangeTime;
    
        public Image image;
        public System.Action FinshCallBack;
        public float CurTime;
    
        private void Awake()
        {
            image = gameObject.GetComponent<Image>();
        }
    
        void Start()
        {
            // Autoplay happens only when a path is set and the array assigned in the inspector is
            // empty.
            if (!string.IsNullOrEmpty(ResPath) && _objs.Length <= 0)
            {
                _objs = SResources.LoadAll(ResPath);
                _cnt = 1;
                Play();
            }
        }

        int _cnt = 1;

        /// <summary>
        /// 设置动画
        /// </summary>
        /// <param name="resPath"></param>
        /// <param name="delayTime"></param>
        /// <param name="jiangeTime"></param>
        /// <param name="finshCallBack"></param>
        public void Set(string resPath, float delayTime, float jiangeTime, System.Action finshCallBack)
        {
            ResPath = resPath;
            _objs   = SResources.LoadAll(ResPath);
            
            DelayTime   = delayTime;
            JiangeTime  = jiangeTime;
            FinshCallBack = finshCallBack;
        }
    
        /// <summary>
        /// 播放
        /// </summary>
        public void Play()
        {
            InvokeRepeating("Animation", 0f, JiangeTime);
        }

        /// <summary>
        /// 动画执行
        /// </summary>
        void Animation()
        {
            // A missing name or a non-Sprite object yields a null sprite.
            image.sprite = GetSprite(_cnt.ToString());

            image.SetNativeSize();
            
            _cnt++;
            // With count 3, frames run 1, 2, 3, 1 and so on. With count 0, every tick shows frame
            // 1.
            if (_cnt > count)
            {
                _cnt = 1;
            }

            // DelayTime is the total play time. For example, interval 0.25 with DelayTime 1 stops
            // on the fourth tick. CurTime is reset but _cnt is not, so a later Play continues from
            // the next frame.
            CurTime += JiangeTime;
            if (CurTime >= DelayTime)
            {
                CancelInvoke();
                CurTime = 0;
                if (FinshCallBack != null)
                    FinshCallBack();
            }
        }

        Sprite GetSprite(string spriteName)
        {
            foreach (var obj in _objs)
            {
                // This is a linear search by name in which the first match wins.
                if (obj.name == spriteName)
                    return obj as Sprite;
            }

            return null;
        }
    }
}
