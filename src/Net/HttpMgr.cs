/*
 * Each static Post starts a coroutine on the HttpMgr singleton. The coroutine sends one form field
 * as a POST to url plus method, waits for the reply, stores whether a network error happened in
 * IsError, and then hands the response text to the callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
namespace XXEngine.Net
{
    public class HttpMgr : UnitySingleton<HttpMgr>
    {
        /// <summary>
        /// Holds only the result of the most recently finished request, so overlapping posts
        /// overwrite each other's result.
        /// </summary>
        public static bool IsError = false;
        //服务器链接失败
        public static void Post(string url, string field, string arg,Action<string> callback)
        {
            // Passing null as method leaves the URL unchanged, because concatenating with null
            // adds nothing.
            Instance.StartCoroutine(PostEnumerator(url, null, field, arg, callback));
        }
        public static void Post(string url, string method, string field, string arg, Action<string> callback)
        {
            Instance.StartCoroutine(PostEnumerator(url, method, field, arg, callback));
        }
        static IEnumerator PostEnumerator(string url, string method,string field, string arg, Action<string> callback)
        {
            Log.Critical("method: "+url+method+ " --- arg: "+arg);
            WWWForm form = new WWWForm();
            form.AddField(field, arg);
            UnityWebRequest www = UnityWebRequest.Post(url + method, form);
            www.chunkedTransfer = false;//请求添加content-length
            yield return www.Send();

            if (www.isNetworkError)
            {
                Log.Error("HTTP 服务器连接失败:" + www.error);
            }
            else
            {
                Log.Critical("HTTP 请求下发数据：" + www.downloadHandler.text);
            }
            IsError = www.isNetworkError;
            // The callback runs after a failure too, so callers read IsError to tell the two cases
            // apart. A null callback throws here.
            callback(www.downloadHandler.text);
            www.Dispose();
        }

    }
}
