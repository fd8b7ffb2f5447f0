// Stand-in for Unity: UnityEngine.AnimatorControllerParameterType.
namespace UnityEngine
{
    public enum AnimatorControllerParameterType
    {
        Float = 1,
        Bool = 4,
        Trigger = 9,
    }
}
