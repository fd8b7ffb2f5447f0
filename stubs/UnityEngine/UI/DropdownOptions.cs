// Stand-in for Unity: what UI.Dropdown and TMPro.TMP_Dropdown share (the options and the chosen index).
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    internal class DropdownOptions<T>
    {
        readonly Func<string, T> make;   // an option showing a text
        int _value;

        internal DropdownOptions(Func<string, T> make) => this.make = make;

        internal List<T> options { get; private set; } = new List<T>();

        // The index is kept within the options.
        internal int value
        {
            get => _value;
            set => _value = Math.Clamp(value, 0, Math.Max(0, options.Count - 1));
        }

        internal void AddOptions(List<string> texts)
        {
            foreach (string s in texts) options.Add(make(s));
        }

        internal void ClearOptions()
        {
            options.Clear();
            _value = 0;
        }

        // What a copy made by Instantiate keeps: its own list of the same options, the same index.
        internal DropdownOptions<T> Copy() => new DropdownOptions<T>(make) { options = new List<T>(options), _value = _value };
    }
}
