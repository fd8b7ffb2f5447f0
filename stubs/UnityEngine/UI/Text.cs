// Stand-in for Unity: UnityEngine.UI.Text (legacy UI text; the string is kept).
namespace UnityEngine.UI
{
    public class Text : Graphic
    {
        public virtual string text { get; set; } = "";
    }
}
