// Stand-in for Unity: UnityEngine.MeshRenderer (shows the mesh of the MeshFilter beside it).
namespace UnityEngine
{
    public class MeshRenderer : Renderer
    {
        public Mesh additionalVertexStreams { get; set; }

        internal override Bounds LocalBounds
        {
            get
            {
                Mesh mesh = GetComponent<MeshFilter>()?.sharedMesh;
                return mesh != null ? mesh.bounds : base.LocalBounds;
            }
        }
    }
}
