// Stand-in for Unity: UnityEngine.EventSystems.PointerEventData (what a pointer event carries).
namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public enum InputButton { Left = 0, Right = 1 }

        public PointerEventData(EventSystem eventSystem) { }

        public InputButton button { get; set; }
        public Vector2 delta { get; set; }
        public bool dragging { get; set; }
    }
}
