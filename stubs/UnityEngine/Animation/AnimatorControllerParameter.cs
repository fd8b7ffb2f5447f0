// Stand-in for Unity: UnityEngine.AnimatorControllerParameter (an animator parameter and, here, its current value).
namespace UnityEngine
{
    public class AnimatorControllerParameter
    {
        internal AnimatorControllerParameterType type;
        internal bool boolValue;
        internal float floatValue;

        public int nameHash { get; internal set; }

        internal AnimatorControllerParameter Copy() => (AnimatorControllerParameter)MemberwiseClone();
    }
}
