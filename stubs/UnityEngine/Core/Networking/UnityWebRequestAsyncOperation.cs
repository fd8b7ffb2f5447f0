// Stand-in for Unity: UnityEngine.Networking.UnityWebRequestAsyncOperation (done when the transfer ends).
namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest request) { webRequest = request; }

        public UnityWebRequest webRequest { get; }

        public override bool isDone => webRequest.finished;
    }
}
