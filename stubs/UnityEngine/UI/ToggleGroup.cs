// Stand-in for Unity: UnityEngine.UI.ToggleGroup (at most one of its enabled toggles on).
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ToggleGroup : UIBehaviour
    {
        List<Toggle> _toggles;
        object _owner;   // the group the list belongs to: a copy made by Instantiate starts empty, its toggles register on enable

        internal bool allowSwitchOff;

        List<Toggle> toggles
        {
            get
            {
                if (!ReferenceEquals(_owner, this))
                {
                    _owner = this;
                    _toggles = new List<Toggle>();
                }
                return _toggles;
            }
        }

        internal void RegisterToggle(Toggle toggle)
        {
            if (!toggles.Contains(toggle)) toggles.Add(toggle);
        }

        internal void UnregisterToggle(Toggle toggle) => toggles.Remove(toggle);

        internal bool AnyTogglesOn() => toggles.Exists(t => t.isOn);

        internal void NotifyToggleOn(Toggle toggle)
        {
            foreach (Toggle t in toggles.ToArray())
                if (t != toggle) t.isOn = false;
        }
    }
}
