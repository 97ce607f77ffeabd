// Stand-in for the Unity engine: WWW, WWWForm and UnityWebRequest, transferring for real through
// .NET's HttpClient, and file:// from disk.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            m_Fields.Add(new KeyValuePair<string, string>(fieldName, value));
        }
    }

    public class WWW
    {
        internal static readonly HttpClient Client = new HttpClient();

        readonly Task m_Task;

        public string error { get; private set; }
        public byte[] bytes { get; private set; } = new byte[0];

        public WWW(string url)
        {
            m_Task = Fetch(url);
        }

        async Task Fetch(string url)
        {
            try
            {
                if (url.StartsWith("file://"))
                {
                    bytes = await File.ReadAllBytesAsync(url.Substring("file://".Length));
                    return;
                }
                using (HttpResponseMessage reply = await Client.GetAsync(url))
                {
                    bytes = await reply.Content.ReadAsByteArrayAsync();
                    if (!reply.IsSuccessStatusCode) error = (int)reply.StatusCode + " " + reply.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }

        public bool isDone
        {
            get { return m_Task.IsCompleted; }
        }

        /// <summary>
        /// Only 0 or 1 here; Unity's WWW reports partial download progress.
        /// </summary>
        public float progress
        {
            get { return isDone ? 1f : 0f; }
        }

        public string text
        {
            get { return isDone ? Encoding.UTF8.GetString(bytes) : ""; }
        }
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public string text { get; internal set; } = "";
    }

    public class UnityWebRequest : IDisposable
    {
        readonly string m_Url;
        readonly WWWForm m_Form;

        /// <summary>
        /// Never read in this stub, so it changes nothing about the transfer; in Unity it selects
        /// chunked transfer encoding for the upload.
        /// </summary>
        public bool chunkedTransfer;
        public bool isNetworkError { get; private set; }
        public string error { get; private set; }
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();

        UnityWebRequest(string url, WWWForm form)
        {
            m_Url = url;
            m_Form = form;
        }

        /// <summary>
        /// A urlencoded form POST.
        /// </summary>
        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            return new UnityWebRequest(uri, formData);
        }

        public AsyncOperation Send()
        {
            return new AsyncOperation { m_Task = Transfer() };
        }

        /// <summary>
        /// Nothing native to release: the transfer's reply is disposed when it ends.
        /// </summary>
        public void Dispose()
        {
        }

        async Task Transfer()
        {
            try
            {
                using (HttpResponseMessage reply = await WWW.Client.PostAsync(m_Url, new FormUrlEncodedContent(m_Form.m_Fields)))
                {
                    downloadHandler.text = await reply.Content.ReadAsStringAsync();
                    if (!reply.IsSuccessStatusCode) error = "HTTP/1.1 " + (int)reply.StatusCode + " " + reply.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                isNetworkError = true;
                error = e.Message;
            }
        }
    }
}
