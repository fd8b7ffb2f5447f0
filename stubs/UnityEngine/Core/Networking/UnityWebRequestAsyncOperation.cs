// Stand-in for Unity: UnityEngine.Networking.UnityWebRequestAsyncOperation (done when the transfer ends).
namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        readonly UnityWebRequest request;

        internal UnityWebRequestAsyncOperation(UnityWebRequest request) { this.request = request; }

        public override bool isDone => request.finished;
    }
}
