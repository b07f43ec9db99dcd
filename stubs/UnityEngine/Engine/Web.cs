// Stand-in for Unity's WWW and WWWForm: real HTTP through HttpClient (and file://, jar:file:// reads), finished on the frame loop.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IDisposable, IEngineWaitable
    {
        static readonly HttpClient s_Client = new HttpClient();

        readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
        byte[] m_Bytes = new byte[0];
        AssetBundle m_AssetBundle;
        bool m_AssetBundleMade;
        bool m_Disposed;

        public WWW(string url)
            : this(url, null, null)
        {
        }

        public WWW(string url, WWWForm form)
            : this(url, form.data, form.headers)
        {
        }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            Task.Run(() => Fetch(url, postData, headers));
        }

        public string url { get; private set; }
        public bool isDone { get; private set; }
        public string error { get; private set; }

        bool IEngineWaitable.IsDone
        {
            get { return isDone; }
        }

        /// <summary>
        /// Here progress is only 0 until the download finishes and 1 after it, while Unity's WWW
        /// reports fractional progress as the bytes arrive.
        /// </summary>
        public float progress
        {
            get { return isDone ? 1f : 0f; }
        }

        public byte[] bytes
        {
            get { return m_Bytes; }
        }

        public string text
        {
            get
            {
                string s = Encoding.UTF8.GetString(m_Bytes);
                return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
            }
        }

        // Each read makes a new texture from the downloaded image, as in Unity.
        public Texture2D texture
        {
            get
            {
                Texture2D t = new Texture2D(2, 2);
                t.LoadImage(m_Bytes);
                return t;
            }
        }

        public AssetBundle assetBundle
        {
            get
            {
                if (!m_AssetBundleMade && isDone && error == null)
                {
                    m_AssetBundle = AssetBundle.LoadFromMemory(m_Bytes);
                    m_AssetBundleMade = true;
                }
                return m_AssetBundle;
            }
        }

        /// <summary>
        /// The hash is ignored and nothing is cached, so every call downloads again, unlike Unity,
        /// which keeps the bundle in its cache under that version and loads it from there next
        /// time.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, Hash128 hash)
        {
            return new WWW(url);
        }

        public static string EscapeURL(string s)
        {
            return EscapeURL(s, Encoding.UTF8);
        }

        public static string EscapeURL(string s, Encoding e)
        {
            if (s == null)
            {
                return null;
            }
            StringBuilder sb = new StringBuilder();
            foreach (byte b in e.GetBytes(s))
            {
                char c = (char)b;
                if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '-' || c == '_' || c == '.' || c == '*')
                {
                    sb.Append(c);
                }
                else if (c == ' ')
                {
                    sb.Append('+');
                }
                else
                {
                    sb.Append('%').Append(b.ToString("x2"));
                }
            }
            return sb.ToString();
        }

        public void Dispose()
        {
            m_Disposed = true;
            m_Cancel.Cancel();
        }

        async Task Fetch(string url, byte[] postData, Dictionary<string, string> headers)
        {
            byte[] body = new byte[0];
            string failure = null;
            try
            {
                if (url.StartsWith("jar:file://", StringComparison.OrdinalIgnoreCase))
                {
                    // An Android package's assets/ folder is the build's StreamingAssets folder under dataPath.
                    url = url.Substring(4).Replace("!/assets/", "/StreamingAssets/");
                }
                if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                {
                    string path = Uri.UnescapeDataString(url.Substring("file://".Length));
                    if (File.Exists(path))
                    {
                        body = File.ReadAllBytes(path);
                    }
                    else
                    {
                        failure = "Couldn't open file " + path;
                    }
                }
                else
                {
                    HttpRequestMessage request = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, url);
                    if (postData != null)
                    {
                        request.Content = new ByteArrayContent(postData);
                    }
                    if (headers != null)
                    {
                        foreach (KeyValuePair<string, string> h in headers)
                        {
                            if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
                            {
                                request.Content.Headers.Remove(h.Key);
                                request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                            }
                        }
                    }
                    using (HttpResponseMessage response = await s_Client.SendAsync(request, m_Cancel.Token))
                    {
                        body = await response.Content.ReadAsByteArrayAsync(m_Cancel.Token);
                        if (!response.IsSuccessStatusCode)
                        {
                            failure = (int)response.StatusCode + " " + response.ReasonPhrase;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                failure = e is OperationCanceledException ? "Aborted" : e.Message;
            }
            EngineLoop.Post(() =>
            {
                if (m_Disposed)
                {
                    return;
                }
                m_Bytes = body;
                error = failure;
                isDone = true;
            });
        }
    }

    public sealed class WWWForm
    {
        readonly List<string> m_Names = new List<string>();
        readonly List<byte[]> m_Values = new List<byte[]>();
        readonly List<string> m_FileNames = new List<string>();
        readonly List<string> m_Types = new List<string>();
        readonly string m_Boundary = "Boundary" + Guid.NewGuid().ToString("N").Substring(0, 24);
        bool m_Multipart;

        public void AddField(string fieldName, string value)
        {
            AddField(fieldName, value, Encoding.UTF8);
        }

        public void AddField(string fieldName, string value, Encoding e)
        {
            m_Names.Add(fieldName);
            m_Values.Add(e.GetBytes(value ?? ""));
            m_FileNames.Add(null);
            m_Types.Add("text/plain; charset=\"" + e.WebName + "\"");
        }

        public void AddField(string fieldName, int i)
        {
            AddField(fieldName, i.ToString());
        }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
        {
            m_Names.Add(fieldName);
            m_Values.Add(contents ?? new byte[0]);
            m_FileNames.Add(fileName ?? fieldName + ".dat");
            m_Types.Add(mimeType ?? "application/octet-stream");
            m_Multipart = true;
        }

        // urlencoded unless binary data was added, then multipart/form-data.
        public Dictionary<string, string> headers
        {
            get
            {
                Dictionary<string, string> h = new Dictionary<string, string>();
                h["Content-Type"] = m_Multipart ? "multipart/form-data; boundary=" + m_Boundary : "application/x-www-form-urlencoded";
                return h;
            }
        }

        public byte[] data
        {
            get
            {
                MemoryStream s = new MemoryStream();
                for (int i = 0; i < m_Names.Count; i++)
                {
                    if (m_Multipart)
                    {
                        Write(s, "--" + m_Boundary + "\r\n");
                        Write(s, "Content-Type: " + m_Types[i] + "\r\n");
                        Write(s, "Content-disposition: form-data; name=\"" + m_Names[i] + "\"");
                        if (m_FileNames[i] != null)
                        {
                            Write(s, "; filename=\"" + m_FileNames[i] + "\"");
                        }
                        Write(s, "\r\n\r\n");
                        s.Write(m_Values[i], 0, m_Values[i].Length);
                        Write(s, "\r\n");
                    }
                    else
                    {
                        if (i > 0)
                        {
                            Write(s, "&");
                        }
                        Write(s, WWW.EscapeURL(m_Names[i]) + "=" + Escape(m_Values[i]));
                    }
                }
                if (m_Multipart)
                {
                    Write(s, "--" + m_Boundary + "--\r\n");
                }
                return s.ToArray();
            }
        }

        static string Escape(byte[] value)
        {
            return WWW.EscapeURL(Encoding.Latin1.GetString(value), Encoding.Latin1);
        }

        static void Write(Stream s, string text)
        {
            byte[] b = Encoding.UTF8.GetBytes(text);
            s.Write(b, 0, b.Length);
        }
    }
}
