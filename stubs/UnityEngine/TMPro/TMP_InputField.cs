// Stand-in for Unity (TextMesh Pro): TMPro.TMP_InputField (text kept within characterLimit; content and keyboard types kept).
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable
    {
        public enum ContentType
        {
            Standard,
            Autocorrected,
        }

        string _text = "";
        bool _focused;

        public int characterLimit { get; set; }
        public ContentType contentType { get; set; }
        public TouchScreenKeyboardType keyboardType { get; set; }

        // A positive characterLimit cuts longer text, as typing would be stopped there.
        public string text
        {
            get => _text;
            set
            {
                string s = value ?? "";
                _text = characterLimit > 0 && s.Length > characterLimit ? s.Substring(0, characterLimit) : s;
            }
        }

        // Starts editing: the field gets the keyboard focus.
        public void ActivateInputField() => _focused = true;
    }
}
