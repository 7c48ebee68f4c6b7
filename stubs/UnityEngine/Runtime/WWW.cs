// Stand-in for Unity: UnityEngine.WWW. Only this machine can be reached: a file:// address is read, and an
// http(s) address on localhost/127.0.0.1 is fetched; any other host fails as Unity does offline. The answer
// (or the error) arrives at the start of the next frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
    public sealed class WWWForm
    {
        private readonly List<KeyValuePair<string, string>> m_fields = new List<KeyValuePair<string, string>>();

        public WWWForm()
        {
        }

        public void AddField(string fieldName, string value)
        {
            m_fields.Add(new KeyValuePair<string, string>(fieldName, value ?? string.Empty));
        }

        // application/x-www-form-urlencoded, as Unity sends it.
        internal byte[] data
        {
            // Internal here, so only code in this assembly can read the encoded body; Unity's
            // WWWForm.data is public.
            get
            {
                StringBuilder body = new StringBuilder();
                foreach (KeyValuePair<string, string> pair in m_fields)
                {
                    if (body.Length > 0)
                    {
                        body.Append('&');
                    }
                    body.Append(Uri.EscapeDataString(pair.Key)).Append('=').Append(Uri.EscapeDataString(pair.Value));
                }
                return Encoding.UTF8.GetBytes(body.ToString());
            }
        }
    }

    public sealed class WWW
    {
        private static readonly List<WWW> ms_pending = new List<WWW>();

        private readonly string m_url;
        private readonly byte[] m_postData;
        private readonly int m_frame;
        private bool m_isDone;
        private string m_text = string.Empty;
        private string m_error;

        public WWW(string url)
            : this(url, (byte[])null)
        {
        }

        public WWW(string url, WWWForm form)
            : this(url, form.data)
        {
        }

        private WWW(string url, byte[] postData)
        {
            m_url = url;
            m_postData = postData;
            m_frame = Time.frameCount;
            ms_pending.Add(this);
        }

        internal bool isDone { get { return m_isDone; } }
        public string text { get { return m_isDone ? m_text : string.Empty; } }

        // Null on success.
        public string error { get { return m_isDone ? m_error : null; } }

        // Called at the start of each frame: requests made in an earlier frame are answered.
        internal static void Update()
        {
            foreach (WWW request in ms_pending.ToArray())
            {
                if (request.m_frame < Time.frameCount)
                {
                    ms_pending.Remove(request);
                    request.Complete();
                }
            }
        }

        private void Complete()
        {
            try
            {
                Uri uri = new Uri(m_url);
                if (uri.IsFile)
                {
                    m_text = File.ReadAllText(uri.LocalPath, Encoding.UTF8);
                }
                else if ((uri.Scheme == "http" || uri.Scheme == "https") && (uri.IsLoopback))
                {
                    Fetch(uri);
                }
                else
                {
                    m_error = "Could not resolve host: " + uri.Host + " (unreachable)";
                }
            }
            catch (Exception e)
            {
                m_error = e.Message;
            }
            m_isDone = true;
        }

        private void Fetch(Uri uri)
        {
            using (HttpClient client = new HttpClient())
            {
                client.Timeout = TimeSpan.FromSeconds(10);
                HttpResponseMessage response;
                if (m_postData != null)
                {
                    ByteArrayContent content = new ByteArrayContent(m_postData);
                    content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/x-www-form-urlencoded");
                    response = client.PostAsync(uri, content).GetAwaiter().GetResult();
                }
                else
                {
                    response = client.GetAsync(uri).GetAwaiter().GetResult();
                }
                m_text = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                if (!response.IsSuccessStatusCode)
                {
                    m_error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
        }

        internal static void Reset()
        {
            ms_pending.Clear();
        }
    }
}
