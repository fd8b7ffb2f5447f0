// Stand-in for Unity: UnityEngine.Networking.DownloadHandler (holds the response body).
using System.Text;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal byte[] received;

        public string text => received == null ? "" : Encoding.UTF8.GetString(received);
    }
}
