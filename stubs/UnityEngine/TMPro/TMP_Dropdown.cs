// Stand-in for Unity (TextMesh Pro): TMPro.TMP_Dropdown (its options and the chosen index).
using System.Collections.Generic;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Dropdown : Selectable
    {
        public class OptionData
        {
            public string text { get; set; }
        }

        DropdownOptions<OptionData> _state = new DropdownOptions<OptionData>(s => new OptionData { text = s });

        public List<OptionData> options => _state.options;

        public int value
        {
            get => _state.value;
            set => _state.value = value;
        }

        public void AddOptions(List<string> options) => _state.AddOptions(options);

        public void ClearOptions() => _state.ClearOptions();

        // Updates the caption to the chosen option; no caption is drawn here.
        public void RefreshShownValue()
        {
        }

        internal override void OnCloned()
        {
            base.OnCloned();
            _state = _state.Copy();
        }
    }
}
