// Stand-in for Unity: UnityEngine.Networking.UploadHandler (the request body and its content type).
namespace UnityEngine.Networking
{
    public class UploadHandler
    {
        internal byte[] body;

        public string contentType { get; set; } = "application/octet-stream";
    }
}
