// Stand-in for Unity: UnityEngine.UI.InputField (legacy text field: its text; a click selects it for editing).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class InputField : Selectable, IPointerClickHandler
    {
        public string text { get; set; } = "";

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            Select();
        }
    }
}
