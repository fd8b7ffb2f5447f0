// Stand-in for Unity: UnityEngine.UI.Toggle (isOn with its value-changed event, kept consistent with its ToggleGroup).
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }

        bool _isOn;
        ToggleGroup _group;

        public ToggleEvent onValueChanged { get; private set; } = new ToggleEvent();

        // A copy made by Instantiate gets its own event.
        internal override void OnCloned()
        {
            base.OnCloned();
            onValueChanged = new ToggleEvent();
        }

        public ToggleGroup group
        {
            get => _group;
            set
            {
                if (_group != null) _group.UnregisterToggle(this);
                _group = value;
                if (_group != null && IsActive()) _group.RegisterToggle(this);
                if (_group != null && _isOn && IsActive()) _group.NotifyToggleOn(this);
            }
        }

        // A change fires onValueChanged. In a group that allows no switch-off the last toggle on stays on;
        // turning one on turns the others off.
        public bool isOn
        {
            get => _isOn;
            set
            {
                if (_isOn == value) return;
                _isOn = value;
                if (_group != null && _group.IsActive() && IsActive())
                {
                    if (_isOn || (!_group.AnyTogglesOn() && !_group.allowSwitchOff))
                    {
                        _isOn = true;
                        _group.NotifyToggleOn(this);
                    }
                }
                onValueChanged.Invoke(_isOn);
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (_group != null)
            {
                _group.RegisterToggle(this);
                if (_isOn) _group.NotifyToggleOn(this);
            }
        }

        protected override void OnDisable()
        {
            if (_group != null) _group.UnregisterToggle(this);
            base.OnDisable();
        }
    }
}
