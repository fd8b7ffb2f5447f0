// Stand-in for Unity: UnityEngine.CombineInstance (a mesh and the matrix it is combined with).
namespace UnityEngine
{
    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public Matrix4x4 transform { get; set; }
    }
}
