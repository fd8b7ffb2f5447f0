// Stand-in for Unity: UnityEngine.RuntimeAnimatorController (an animator controller asset and its clips). Its states
// and transitions are art that is not here: it keeps only the name of its default state.
namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];

        // The state each layer enters when the animator starts.
        internal string defaultState;
    }
}
