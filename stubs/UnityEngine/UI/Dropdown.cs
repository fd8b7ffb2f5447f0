// Stand-in for Unity: UnityEngine.UI.Dropdown (legacy dropdown: its options and the chosen index).
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Dropdown : Selectable
    {
        /// <summary>
        /// Holds only text in this stub; Unity's OptionData also holds an image.
        /// </summary>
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

        internal override void OnCloned()
        {
            base.OnCloned();
            _state = _state.Copy();
        }
    }
}
