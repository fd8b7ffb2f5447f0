// Stand-in for Unity: UnityEngine.UI.ScrollRect (content and scroll positions kept; it starts at the top left).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        public RectTransform content { get; set; }
        public float horizontalNormalizedPosition { get; set; }
        public float verticalNormalizedPosition { get; set; } = 1f;
    }
}
