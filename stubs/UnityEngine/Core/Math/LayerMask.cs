// Stand-in for Unity: UnityEngine.LayerMask (a bit mask of layers).
namespace UnityEngine
{
    public struct LayerMask
    {
        public int value { get; set; }
    }
}
