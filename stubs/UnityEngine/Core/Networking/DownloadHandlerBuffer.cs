// Stand-in for Unity: UnityEngine.Networking.DownloadHandlerBuffer (keeps the body in memory).
namespace UnityEngine.Networking
{
    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }
}
