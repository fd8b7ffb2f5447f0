// Stand-in for Unity: UnityEngine.SkinnedMeshRenderer (its mesh and local bounds kept; no skinning).
namespace UnityEngine
{
    public class SkinnedMeshRenderer : Renderer
    {
        Bounds? _localBounds;

        public Mesh sharedMesh { get; set; }

        // The mesh's bounds unless set.
        public Bounds localBounds
        {
            get => _localBounds ?? (sharedMesh != null ? sharedMesh.bounds : new Bounds(Vector3.zero, Vector3.zero));
            set => _localBounds = value;
        }

        internal override Bounds LocalBounds => localBounds;
    }
}
