// Stand-in for Unity: UnityEngine.AnimatorStateInfo (the state an animator layer is in).
namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        public int shortNameHash { get; internal set; }
    }
}
