// Stand-in for Unity: UnityEngine.TouchScreenKeyboardType.
namespace UnityEngine
{
    public enum TouchScreenKeyboardType
    {
        Default = 0
    }
}
