// Stand-in for Unity: UnityEngine.MeshFilter (the mesh a MeshRenderer shows).
namespace UnityEngine
{
    public class MeshFilter : Component
    {
        object _owner;   // the filter whose own copy sharedMesh is (reading mesh makes that copy once)

        public Mesh sharedMesh { get; set; }

        // Reading mesh gives this filter its own copy of the shared mesh, as in Unity.
        public Mesh mesh
        {
            get
            {
                if (!ReferenceEquals(_owner, this) && sharedMesh != null)
                {
                    Mesh copy = sharedMesh.Clone();
                    copy.name = sharedMesh.name + " Instance";
                    sharedMesh = copy;
                }
                _owner = this;
                return sharedMesh;
            }
            set
            {
                sharedMesh = value;
                _owner = this;
            }
        }
    }
}
