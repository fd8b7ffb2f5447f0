// Stand-in for Unity: UnityEngine.Event (GUI events). There is no keyboard here: a test types a key with the extra
// entry KeyDown, and the next frame calls OnGUI with that key event as the current one (there is none otherwise).
namespace UnityEngine
{
    public sealed class Event
    {
        public static Event current { get; internal set; }
        internal static Event typed;
        public static void KeyDown(char character) => typed = new Event { isKey = true, character = character };

        public bool isKey { get; private set; }
        public char character { get; private set; }
    }
}
