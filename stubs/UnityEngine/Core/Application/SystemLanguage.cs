// Stand-in for Unity: UnityEngine.SystemLanguage.
namespace UnityEngine
{
    public enum SystemLanguage
    {
        English = 10
    }
}
