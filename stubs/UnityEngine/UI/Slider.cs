// Stand-in for Unity: UnityEngine.UI.Slider (a value kept within minValue..maxValue).
namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        float _minValue;
        float _maxValue = 1f;
        float _value;

        public float minValue
        {
            get => _minValue;
            set { _minValue = value; this.value = _value; }
        }

        public float maxValue
        {
            get => _maxValue;
            set { _maxValue = value; this.value = _value; }
        }

        public float value
        {
            get => _value;
            // Unlike Unity's Slider, this stub has no wholeNumbers rounding and raises no
            // onValueChanged event.
            set => _value = Mathf.Clamp(value, _minValue, _maxValue);
        }
    }
}
