// Stand-in for Unity: UnityEngine.RuntimeAnimatorController (an animator controller asset and its clips).
namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
    }
}
