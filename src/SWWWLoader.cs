/*
 * Runs WWW downloads as coroutines on the CommonSingleton MonoBehaviour, so the loads keep running
 * after the static call returns. Callers get the WWW object in a callback, and the repeating
 * variant also reports progress at a fixed interval.
 */
using System;
using System.Collections;
using UnityEngine;

namespace XXEngine
{
    public class SWWWLoader
    {
        public static void DownLoad(string resPath, Action<WWW> callBack)
        {
            CommonSingleton.Instance.StartCoroutine(KDownLoad(resPath, callBack));
        }

        private static IEnumerator KDownLoad(string resPath, Action<WWW> callBack)
        {
            WWW www = new WWW(resPath);
            yield return www;
            if (www.error != null) Log.Error(www.error);
            if (callBack != null) callBack(www);
        }

        public static void RepeateCallBackDownLoad(string resPath, float jiangeCallBackTime, Action<WWW> callBack)
        {
            CommonSingleton.Instance.StartCoroutine(DelayDownLoad(resPath, jiangeCallBackTime, callBack));
        }

        private static IEnumerator DelayDownLoad(string resPath, float jiangeCallBackTime, Action<WWW> callBack)
        {
            WWW www = new WWW(resPath);
            // The callback runs at once and then about every jiangeCallBackTime seconds while
            // progress is below 1 and the download has not ended; with 0.5 that is roughly twice
            // per second, plus one final call after completion.
            while (www.progress < 1 && !www.isDone)
            {
                if (callBack != null) callBack(www);
                yield return new WaitForSeconds(jiangeCallBackTime);
            }
            yield return www;
            if (www.error != null) Log.Error(www.error);
            if (callBack != null) callBack(www);
        }
    }
}
