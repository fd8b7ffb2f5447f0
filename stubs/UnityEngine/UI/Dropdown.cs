// Stand-in for Unity: UnityEngine.UI.Dropdown (legacy dropdown: its options and the chosen index).
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public string text { get; set; }
        }

        List<OptionData> _options;
        object _owner;   // the dropdown the list belongs to (a copy made by Instantiate gets a copy of it)
        int _value;

        public List<OptionData> options
        {
            get
            {
                if (!ReferenceEquals(_owner, this))
                {
                    _owner = this;
                    _options = _options == null ? new List<OptionData>() : new List<OptionData>(_options);
                }
                return _options;
            }
        }

        // The index is kept within the options.
        public int value
        {
            get => _value;
            set => _value = System.Math.Clamp(value, 0, System.Math.Max(0, options.Count - 1));
        }

        public void AddOptions(List<string> options)
        {
            foreach (string s in options) this.options.Add(new OptionData { text = s });
        }

        public void ClearOptions()
        {
            options.Clear();
            _value = 0;
        }
    }
}
