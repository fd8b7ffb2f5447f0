// Stand-in for Unity: UnityEngine.WWW, a GET through HttpClient (file:// URLs read the file); yieldable.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : YieldInstruction
    {
        volatile bool finished;
        byte[] body;

        public WWW(string url)
        {
            Task.Run(async () =>
            {
                try
                {
                    if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                    {
                        body = File.ReadAllBytes(new Uri(url).LocalPath);
                        return;
                    }
                    using HttpResponseMessage resp = await Networking.UnityWebRequest.client.GetAsync(url).ConfigureAwait(false);
                    body = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    if (!resp.IsSuccessStatusCode) error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
                }
                catch (Exception e)
                {
                    error = e.InnerException?.Message ?? e.Message;
                }
                finally
                {
                    finished = true;
                }
            });
        }

        public string error { get; private set; }
        public string text => body == null ? "" : Encoding.UTF8.GetString(body);

        internal override bool KeepWaiting => !finished;
    }
}
