// Stand-in for UnityEngine.WWW and WWWForm (not Unity's code): real HTTP through HttpClient, run in the
// background; the game polls isDone (or yields the WWW in a coroutine). Engine.HostMap sends chosen host
// names to other addresses (e.g. "ipinfo.io" -> "127.0.0.1:8081").
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));

        public Dictionary<string, string> headers =>
            new Dictionary<string, string> { ["Content-Type"] = "application/x-www-form-urlencoded" };

        public byte[] data
        {
            get
            {
                var sb = new StringBuilder();
                foreach (var f in fields)
                {
                    if (sb.Length > 0) sb.Append('&');
                    sb.Append(Uri.EscapeDataString(f.Key)).Append('=').Append(Uri.EscapeDataString(f.Value));
                }
                return Encoding.UTF8.GetBytes(sb.ToString());
            }
        }
    }

    public sealed class WWW : IDisposable
    {
        /// <summary>
        /// Requests give up after 30 seconds and report that as their error, whereas Unity's WWW
        /// sets no such limit.
        /// </summary>
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        readonly Task<(int status, byte[] body, string error, Dictionary<string, string> headers)> task;

        public string url { get; }

        public WWW(string url) : this(url, null, null) { }

        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            task = Send(MapHost(url), postData, headers);
        }

        static string MapHost(string url)
        {
            if (Engine.HostMap == null || Engine.HostMap.Count == 0) return url;
            if (!Uri.TryCreate(url, UriKind.Absolute, out var uri)) return url;
            if (!Engine.HostMap.TryGetValue(uri.Host, out var target) &&
                !Engine.HostMap.TryGetValue(uri.Host + ":" + uri.Port, out target)) return url;
            var b = new UriBuilder(uri);
            int colon = target.LastIndexOf(':');
            if (colon > 0 && int.TryParse(target.Substring(colon + 1), out int port))
            {
                b.Host = target.Substring(0, colon);
                b.Port = port;
            }
            else b.Host = target;
            return b.Uri.ToString();
        }

        static async Task<(int, byte[], string, Dictionary<string, string>)> Send(string url, byte[] postData,
            Dictionary<string, string> headers)
        {
            try
            {
                using var req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
                string contentType = "application/x-www-form-urlencoded";
                if (postData != null) req.Content = new ByteArrayContent(postData);
                if (headers != null)
                    foreach (var h in headers)
                    {
                        if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) contentType = h.Value;
                        else req.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                if (req.Content != null)
                    req.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
                using var resp = await client.SendAsync(req).ConfigureAwait(false);
                var body = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                var hs = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                foreach (var h in resp.Headers) hs[h.Key] = string.Join(",", h.Value);
                foreach (var h in resp.Content.Headers) hs[h.Key] = string.Join(",", h.Value);
                int code = (int)resp.StatusCode;
                string err = code >= 200 && code < 300 ? null : code + " " + resp.ReasonPhrase;
                return (code, body, err, hs);
            }
            catch (Exception e)
            {
                return (0, Array.Empty<byte>(), e.InnerException?.Message ?? e.Message, new Dictionary<string, string>());
            }
        }

        public bool isDone => task.IsCompleted;
        public string error => isDone ? task.Result.error : null;
        public byte[] bytes => isDone ? task.Result.body : Array.Empty<byte>();
        public string text => isDone ? Encoding.UTF8.GetString(task.Result.body) : "";

        public Texture2D texture
        {
            get
            {
                var t = new Texture2D(2, 2);
                if (isDone) t.LoadImage(bytes);
                return t;
            }
        }

        public void LoadImageIntoTexture(Texture2D tex)
        {
            if (isDone) tex.LoadImage(bytes);
        }

        /// <summary>
        /// Disposing does nothing here and the request keeps running, whereas Unity's Dispose
        /// aborts a download in progress.
        /// </summary>
        public void Dispose() { }
    }
}
