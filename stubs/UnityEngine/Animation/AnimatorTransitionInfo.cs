// Stand-in for Unity: UnityEngine.AnimatorTransitionInfo (the transition an animator layer is in; none here).
namespace UnityEngine
{
    public struct AnimatorTransitionInfo
    {
        public float normalizedTime { get; internal set; }
    }
}
