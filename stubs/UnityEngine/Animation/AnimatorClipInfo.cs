// Stand-in for Unity: UnityEngine.AnimatorClipInfo (a clip an animator layer is playing).
namespace UnityEngine
{
    public struct AnimatorClipInfo
    {
        public AnimationClip clip { get; internal set; }
    }
}
