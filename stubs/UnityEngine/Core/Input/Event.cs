// Stand-in for Unity: UnityEngine.Event (GUI events; OnGUI is never called here, so there is none).
namespace UnityEngine
{
    public sealed class Event
    {
        public static Event current => null;

        public bool isKey { get; }
        public char character { get; }
    }
}
