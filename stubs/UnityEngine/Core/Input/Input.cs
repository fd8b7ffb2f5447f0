// Stand-in for Unity: UnityEngine.Input. There is no keyboard, mouse or touch screen here: nothing is pressed, but
// where a view polls the mouse (a tap to close a panel), a test holds its button with the extra entry HoldMouseButton.
namespace UnityEngine
{
    public static class Input
    {
        public static Vector3 mousePosition => Vector3.zero;
        public static int touchCount => 0;

        public static float GetAxis(string axisName) => 0f;
        public static bool GetKey(KeyCode key) => false;
        public static bool GetKeyDown(KeyCode key) => false;
        static readonly bool[] held = new bool[3];
        public static void HoldMouseButton(int button, bool down) => held[button] = down;
        public static bool GetMouseButton(int button) => held[button];
        public static bool GetMouseButtonDown(int button) => false;
        public static bool GetMouseButtonUp(int button) => false;
        public static Touch GetTouch(int index) => default(Touch);
    }
}
