// Stand-in for Unity: UnityEngine.Networking.UnityWebRequest, doing real HTTP through HttpClient.
// The transfer runs on a task; the frame loop sees it end through the returned operation.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest
    {
        public const string kHttpVerbPOST = "POST";

        internal static readonly HttpClient client = new HttpClient();

        readonly string url;
        readonly string method;
        readonly List<KeyValuePair<string, string>> requestHeaders = new List<KeyValuePair<string, string>>();
        readonly Dictionary<string, string> responseHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        internal volatile bool finished;

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public static UnityWebRequest Get(string uri) =>
            new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() };

        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isError { get; private set; }

        public void SetRequestHeader(string name, string value) => requestHeaders.Add(new KeyValuePair<string, string>(name, value));

        public string GetResponseHeader(string name) => responseHeaders.TryGetValue(name, out string v) ? v : null;

        /// <summary>
        /// Each call starts another transfer on the same object, whereas Unity refuses a second
        /// Send on a request that has already been sent.
        /// </summary>
        public UnityWebRequestAsyncOperation Send()
        {
            UnityWebRequestAsyncOperation op = new UnityWebRequestAsyncOperation(this);
            Task.Run(Transfer);
            return op;
        }

        async Task Transfer()
        {
            try
            {
                using HttpRequestMessage req = new HttpRequestMessage(new HttpMethod(method), url);
                if (uploadHandler != null)
                {
                    req.Content = new ByteArrayContent(uploadHandler.body ?? new byte[0]);
                    req.Content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType);
                }
                foreach (KeyValuePair<string, string> h in requestHeaders)
                {
                    if (req.Headers.TryAddWithoutValidation(h.Key, h.Value)) continue;
                    if (req.Content == null) req.Content = new ByteArrayContent(new byte[0]);
                    req.Content.Headers.Remove(h.Key);
                    req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
                using HttpResponseMessage resp = await client.SendAsync(req).ConfigureAwait(false);
                byte[] body = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                foreach (var h in resp.Headers) responseHeaders[h.Key] = string.Join(", ", h.Value);
                foreach (var h in resp.Content.Headers) responseHeaders[h.Key] = string.Join(", ", h.Value);
                if (downloadHandler != null) downloadHandler.received = body;
                responseCode = (long)resp.StatusCode;
            }
            catch (Exception e)
            {
                isError = true;
                error = e.InnerException?.Message ?? e.Message;
                responseCode = 0;
            }
            finally
            {
                finished = true;
            }
        }
    }
}
