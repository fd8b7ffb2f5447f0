// Stand-in for Unity: UnityEngine.KeyCode.
namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Tab = 9,
        Escape = 27,
        RightShift = 303,
        LeftShift = 304
    }
}
