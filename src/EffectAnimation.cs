/*
 * Plays a frame animation by showing one child of this object at a time, with each child acting as
 * a frame. Enabling the object starts playback through InvokeRepeating every Jiange seconds.
 * Disabling or destroying it cancels the repeat and returns to the first child. Once mode stops on
 * the last frame, and Loop wraps back to the first.
 */
using UnityEngine;

namespace XXEngine
{
    /// <summary>
    /// 特效动画
    /// </summary>
    [ExecuteInEditMode]
    public class EffectAnimation : MonoBehaviour
    {
        public float Jiange = 0.1f;
        public AnimationType animationType = AnimationType.Loop;
        public int CurFrame = 0;
    
        private void Awake()
        {
        }
    
        private void Start()
        {
        }
    
        /// <summary>
        /// Hides every child and shows only the first. GetChild(0) needs at least one child to
        /// exist, so an empty object cannot be reset.
        /// </summary>
        public void Reset()
        {
            UnityExtend.HideAllChild(gameObject);
            
            Transform child = transform.GetChild(0);
            child.gameObject.SetActive(true);
    
            CurFrame = 0;
        }
    
        public void Play()
        {
            Reset();
            // The first frame change happens after Jiange seconds, so frame 0 stays visible for
            // one full interval.
            InvokeRepeating("Anim", Jiange, Jiange);
        }
        
        private void Anim()
        {
            CurFrame++;
    
            if (animationType.Equals(AnimationType.Once))
            {
                if (CurFrame >= transform.childCount)
                    CancelInvoke();
            }
            else
            {
                if (CurFrame >= transform.childCount)
                    CurFrame = 0;
            }
            
            // With 3 children in Once mode, frames 0, 1 and 2 show in turn. On the next tick
            // CurFrame becomes 3, the invoke is cancelled, and this return leaves frame 2 visible
            // instead of indexing past the end.
            if (CurFrame > transform.childCount - 1) return;
    
            UnityExtend.HideAllChild(gameObject);
            
            Transform child = transform.GetChild(CurFrame);
            child.gameObject.SetActive(true);
        }

        private void OnEnable()
        {
            Play();
        }

        private void OnDisable()
        {            
            CancelInvoke();
            Reset();
        }

        private void OnDestroy()
        {
            CancelInvoke();
            Reset();
        }

        public enum AnimationType
        {
            Once,
            Loop
        }
    }
}
