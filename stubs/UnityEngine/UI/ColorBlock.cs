// Stand-in for Unity: UnityEngine.UI.ColorBlock (a Selectable's tint per state).
namespace UnityEngine.UI
{
    public struct ColorBlock
    {
        public Color normalColor { get; set; }
        public Color highlightedColor { get; set; }
        public Color pressedColor { get; set; }
    }
}
