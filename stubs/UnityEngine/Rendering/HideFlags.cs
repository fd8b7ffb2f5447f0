// Stand-in for Unity: UnityEngine.HideFlags.
namespace UnityEngine
{
    [System.Flags]
    public enum HideFlags
    {
        None = 0,
        DontSave = 52,
        HideAndDontSave = 61,
    }
}
