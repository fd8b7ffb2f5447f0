// Stand-in for Unity: UnityEngine.AnimationClip (its length kept).
namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public float length { get; set; }
    }
}
