// Stand-in for Unity (TextMesh Pro): TMPro.TMP_Text (the text and its font size and style kept; nothing is drawn).
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : Graphic
    {
        public virtual string text { get; set; } = "";
        public float fontSize { get; set; } = 36f;
        public FontStyles fontStyle { get; set; }

        public void SetText(string sourceText) => text = sourceText;
    }
}
