// Stand-in for UnityEngine.WWW: a web request made through HttpClient, started by the constructor.
// A coroutine can yield it and resumes once the request is done (or failed).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private static readonly HttpClient sClient = new HttpClient();

        private readonly string m_Url;
        private readonly Task m_Task;
        private volatile bool m_Done;
        private byte[] m_Bytes = new byte[0];
        private string m_Error;
        private Dictionary<string, string> m_ResponseHeaders = new Dictionary<string, string>();

        public WWW(string url) : this(url, (byte[])null, null)
        {
        }

        public WWW(string url, byte[] postData) : this(url, postData, null)
        {
        }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            m_Url = url;
            m_Task = Task.Run(() => Run(url, postData, headers));
        }

        private async Task Run(string url, byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                Uri uri;
                if (!Uri.TryCreate(url, UriKind.Absolute, out uri))
                {
                    m_Error = "Malformed URL";
                    return;
                }
                if (uri.IsFile)
                {
                    m_Bytes = File.ReadAllBytes(uri.LocalPath);
                    return;
                }
                using (HttpRequestMessage request = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, uri))
                {
                    if (postData != null)
                    {
                        request.Content = new ByteArrayContent(postData);
                        request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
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
                    using (HttpResponseMessage response = await sClient.SendAsync(request).ConfigureAwait(false))
                    {
                        Dictionary<string, string> rh = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                        rh["STATUS"] = "HTTP/" + response.Version + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
                        foreach (var h in response.Headers) rh[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                        foreach (var h in response.Content.Headers) rh[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                        m_ResponseHeaders = rh;
                        m_Bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                        if (!response.IsSuccessStatusCode)
                        {
                            m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Exception inner = e.InnerException ?? e;
                m_Error = inner.Message;
            }
            finally
            {
                m_Done = true;
            }
        }

        public override bool keepWaiting => !m_Done;

        public bool isDone => m_Done;
        public string url => m_Url;
        /// <summary>
        /// The progress jumps straight from 0 to 1 when the request ends in this stub, and so do
        /// uploadProgress and bytesDownloaded below. Unity updates all three while the transfer is
        /// still running.
        /// </summary>
        public float progress => m_Done ? 1f : 0f;
        public float uploadProgress => m_Done ? 1f : 0f;
        public int bytesDownloaded => m_Done ? m_Bytes.Length : 0;
        public string error => m_Done ? m_Error : null;
        public Dictionary<string, string> responseHeaders => m_Done ? m_ResponseHeaders : new Dictionary<string, string>();

        public byte[] bytes => m_Done ? m_Bytes : new byte[0];

        public string text
        {
            get
            {
                if (!m_Done) return "";
                return Encoding.UTF8.GetString(m_Bytes);
            }
        }

        // The response decoded as an image (an 8x8 blank when it is none).
        public Texture2D texture
        {
            get
            {
                Texture2D t = new Texture2D(2, 2);
                LoadImageIntoTexture(t);
                return t;
            }
        }

        /// <summary>
        /// This returns the same readable texture as texture. In Unity it returns a texture whose
        /// pixel data is not kept for reading back, which saves memory.
        /// </summary>
        public Texture2D textureNonReadable => texture;

        public void LoadImageIntoTexture(Texture2D texture)
        {
            if (texture is null) return;
            if (!m_Done)
            {
                Debug.LogError("You are trying to load data from a www stream which has not completed the download yet.");
                return;
            }
            if (!texture.LoadImage(m_Bytes))
            {
                texture.Resize(8, 8);
            }
        }

        // Blocks until the request is done (for callers outside a coroutine).
        internal void Wait()
        {
            try { m_Task.Wait(); } catch (AggregateException) { }
        }

        /// <summary>
        /// Dispose does nothing in this stub, so the request runs to its end. Unity's Dispose
        /// aborts a request that is still in progress and frees it.
        /// </summary>
        public void Dispose()
        {
        }

        public static string EscapeURL(string s) => EscapeURL(s, Encoding.UTF8);

        public static string EscapeURL(string s, Encoding e)
        {
            if (s == null) return null;
            if (s.Length == 0) return "";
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

        public static string UnEscapeURL(string s) => UnEscapeURL(s, Encoding.UTF8);

        public static string UnEscapeURL(string s, Encoding e)
        {
            if (s == null) return null;
            if (s.IndexOf('%') < 0 && s.IndexOf('+') < 0) return s;
            List<byte> bytes = new List<byte>();
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '+')
                {
                    bytes.Add((byte)' ');
                }
                else if (c == '%' && i + 2 < s.Length && Uri.IsHexDigit(s[i + 1]) && Uri.IsHexDigit(s[i + 2]))
                {
                    bytes.Add(Convert.ToByte(s.Substring(i + 1, 2), 16));
                    i += 2;
                }
                else
                {
                    bytes.AddRange(e.GetBytes(c.ToString()));
                }
            }
            return e.GetString(bytes.ToArray());
        }
    }
}
