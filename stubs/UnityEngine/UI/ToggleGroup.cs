// Stand-in for Unity: UnityEngine.UI.ToggleGroup (at most one of its enabled toggles on).
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ToggleGroup : UIBehaviour
    {
        List<Toggle> toggles = new List<Toggle>();

        internal bool allowSwitchOff;

        // A copy made by Instantiate starts empty: its toggles register on enable.
        internal override void OnCloned()
        {
            base.OnCloned();
            toggles = new List<Toggle>();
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
