// Stand-in for Unity: UnityEngine.UI.Button (a click event that code or a test invokes).
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }

        ButtonClickedEvent _onClick;
        object _owner;   // the Button the event belongs to (a copy made by Instantiate gets its own)

        public ButtonClickedEvent onClick
        {
            get
            {
                if (!ReferenceEquals(_owner, this))
                {
                    _owner = this;
                    _onClick = new ButtonClickedEvent();
                }
                return _onClick;
            }
        }
    }
}
