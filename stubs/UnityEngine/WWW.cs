// Stand-in for the Unity engine: WWW does a real HTTP GET in the background; a coroutine may poll
// isDone and progress or yield on it.
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient s_client = new HttpClient();

        readonly object m_lock = new object();
        long m_received;
        long m_length = -1;
        byte[] m_bytes = new byte[0];
        string m_error;
        volatile bool m_done;

        public WWW(string url)
        {
            this.url = url;
            Task.Run(() => Download(url));
        }

        async Task Download(string url)
        {
            try
            {
                using (HttpResponseMessage resp = await s_client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead))
                {
                    if (resp.Content.Headers.ContentLength.HasValue) m_length = resp.Content.Headers.ContentLength.Value;
                    MemoryStream data = new MemoryStream();
                    using (Stream s = await resp.Content.ReadAsStreamAsync())
                    {
                        byte[] buffer = new byte[16384];
                        int n;
                        while ((n = await s.ReadAsync(buffer, 0, buffer.Length)) > 0)
                        {
                            data.Write(buffer, 0, n);
                            lock (m_lock) m_received += n;
                        }
                    }
                    lock (m_lock) m_bytes = data.ToArray();
                    if (!resp.IsSuccessStatusCode) m_error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                m_error = e.Message;
            }
            m_done = true;
        }

        public string url { get; private set; }
        public bool isDone { get { return m_done; } }
        public string error { get { return m_done ? m_error : null; } }
        public int bytesDownloaded { get { lock (m_lock) return (int)m_received; } }
        public float progress
        {
            get
            {
                if (m_done) return 1f;
                lock (m_lock) return m_length > 0 ? (float)m_received / m_length : 0f;
            }
        }
        public byte[] bytes { get { lock (m_lock) return m_bytes; } }
        public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
        public override bool keepWaiting { get { return !m_done; } }
        public void Dispose() { }

        public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }
    }
}
