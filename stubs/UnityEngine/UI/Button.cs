// Stand-in for Unity: UnityEngine.UI.Button (a click event that code or a test invokes).
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; private set; } = new ButtonClickedEvent();

        // A copy made by Instantiate gets its own event.
        internal override void OnCloned()
        {
            base.OnCloned();
            onClick = new ButtonClickedEvent();
        }
    }
}
