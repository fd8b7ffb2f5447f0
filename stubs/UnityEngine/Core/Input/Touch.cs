// Stand-in for Unity: UnityEngine.Touch (one finger on the screen).
namespace UnityEngine
{
    public struct Touch
    {
        public int fingerId { get; }
        public Vector2 position { get; }
        public Vector2 deltaPosition { get; }
        public TouchPhase phase { get; }
    }
}
