/*
 * Component timer driven by MonoBehaviour's string-based Invoke and InvokeRepeating. StartTimer
 * counts CurTime down from EndTime by JiangeTime on each tick, passes each value to FinishAction,
 * and removes the component once the value reaches zero or below. The Action-based InvokeRepeating
 * overload calls CallBackAction repeatedly until Clear or destruction. Invoke calls it once and
 * then removes the component. Because Clear destroys the component, each instance serves a single
 * timer run. Static helpers format millisecond durations and time a callback.
 */
using UnityEngine;
using System.Diagnostics;

namespace XXEngine
{
    /// <summary>
    /// 计时器(仅用于短时间计时器 长时间计时请用Timer)
    /// </summary>
    public class STimer : MonoBehaviour
    {
        public float EndTime      = 0;
        public float CurTime      = 0;
        public float JiangeTime   = 0;
        public System.Action<float> FinishAction;
     
        /// <summary>
        /// 开始计时器
        /// </summary>
        /// <param name="endTime">结束时间(秒)</param>
        /// <param name="callback">过程回调 每秒回调</param>
        public void StartTimer(float endTime, System.Action<float> callback)
        {
            // The interval defaults to one second.
            StartTimer(endTime, 1, callback);
        }
    
        /// <summary>
        /// 开始计时器
        /// </summary>
        /// <param name="endTime">结束时间(秒)</param>
        /// <param name="jiangeTime">间隔时间(秒)</param>
        /// <param name="callback">过程回调 每隔段时间回调</param>
        public void StartTimer(float endTime, float jiangeTime, System.Action<float> callback)
        {
            EndTime      = endTime;
            CurTime      = EndTime;
            JiangeTime   = jiangeTime;
            FinishAction = callback;

            // The starting value is reported synchronously, before any tick.
            if (FinishAction != null)
                FinishAction(EndTime);
    
            // Delay 0 schedules the first tick right away. With endTime 3 and interval 1, the
            // callbacks receive 3, 2, 1 and 0, and then Clear runs.
            InvokeRepeating("CountDown", 0, JiangeTime);
        }

        public System.Action CallBackAction;

        /// <summary>
        /// InvokeRepeating
        /// </summary>
        /// <param name="delayTime">延迟时间(秒)</param>
        /// <param name="jiangeTime">间隔时间(秒)</param>
        /// <param name="callBack">回调</param>
        public void InvokeRepeating(float delayTime, float jiangeTime, System.Action callBack)
        {
            CurTime    = EndTime;
            JiangeTime = jiangeTime;
            CallBackAction = callBack;
            // Passing the method name as a string selects MonoBehaviour's InvokeRepeating rather
            // than this overload. It keeps firing until Clear is called or the component is
            // destroyed.
            this.InvokeRepeating("InvokeRepeatingDown", delayTime, JiangeTime);
        }
    
        /// <summary>
        /// Invoke
        /// </summary>
        /// <param name="endTime">结束时间(秒)</param>
        /// <param name="callBack">回调</param>
        public void Invoke(float endTime, System.Action callBack)
        {
            CurTime    = EndTime;
            CallBackAction = callBack;
            // Resolves to MonoBehaviour.Invoke(string, float) and schedules a single call after
            // endTime seconds.
            this.Invoke("InvokeDown", endTime);
        }

        /// <summary>
        /// 倒计时
        /// </summary>
        void CountDown()
        {
            // When the interval does not divide EndTime, the last value goes negative. For
            // example, EndTime 2.5 with interval 1 reports 1.5, 0.5 and then -0.5 before Clear.
            CurTime -= JiangeTime;
    
            if (FinishAction != null)
                FinishAction(CurTime);
    
            if (CurTime <= 0)
                Clear();
        }

        /// <summary>
        /// InvokeRepeating 执行
        /// </summary>
        private void InvokeRepeatingDown()
        {
            if (CallBackAction != null)
                CallBackAction();
        }

        /// <summary>
        /// Invoke 执行
        /// </summary>
        private void InvokeDown()
        {
            if (CallBackAction != null)
                CallBackAction();

            Clear();
        }

        /// <summary>
        /// 清除定时器
        /// </summary>
        public void Clear()
        {
            // Destroy takes effect at the end of the frame, so CancelInvoke here still runs, and
            // OnDestroy cancels once more.
            Destroy(this);
            CancelInvoke();
        }

        /// <summary>
        /// 销毁
        /// </summary>
        private void OnDestroy()
        {
            CancelInvoke();
        }
    
        #region static tool follow
    
        /// <summary>
        /// 格式化时间
        /// </summary>
        /// <param name="time">毫秒</param>
        /// <returns></returns>
        public static string Format(long time, string format="hh:mm:ss")
        {
            string str = "";
            // The long is cast to int before dividing. For 3723500 ms, h = 1 and m = 62 % 60 = 2.
            // s = (3723500 % 60000) / 1000 = 3.5, giving "1时 2分 3.5秒". Any other format string
            // returns an empty string.
            string h   = ((int)time / 1000 / 60 / 60).ToString();
            string m   = ((int)time / 1000 / 60 % 60).ToString();
            string s   = ((float)(time % 60000) / 1000.0f).ToString();
            
            if (format == "hh:mm:ss")
            {
                str = string.Format("{0}时 {1}分 {2}秒", h, m, s);
            }
            return str;
        }
    
        /// <summary>
        /// 获取执行回调的消耗时间
        /// </summary>
        /// <param name="callback"></param>
        /// <returns></returns>
        public static long GetElapsedTime(System.Action callback)
        {
            // Measures wall-clock milliseconds around a synchronous callback. A null callback
            // measures close to zero.
            var watch = new System.Diagnostics.Stopwatch();
            watch.Start();
    
            if (callback != null)
                callback();
    
            watch.Stop();
            return watch.ElapsedMilliseconds;
        }
    
        #endregion
    }
}
