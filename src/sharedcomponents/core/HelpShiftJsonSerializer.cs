/*
 * Converts HelpShiftInfo to and from JSON through LitJson's JsonMapper, which matches JSON keys to
 * the public properties by name.
 */
using LitJson;

namespace jalvabex.prirovex.sharedcomponents.core {
    public class HelpShiftJsonSerializer : IJsonSerializer<HelpShiftInfo> {
        public HelpShiftJsonSerializer() {}

        public HelpShiftInfo FromJson (string json) {
            return JsonMapper.ToObject<HelpShiftInfo>(json);
        }
        public string ToJson (HelpShiftInfo source) {
            return JsonMapper.ToJson(source);
        }
    }
}
