// Stand-in for Unity: UnityEngine.MeshFilter (the mesh a MeshRenderer shows).
namespace UnityEngine
{
    public class MeshFilter : Component
    {
        bool _ownMesh;   // sharedMesh is this filter's own copy (reading mesh makes that copy once)

        public Mesh sharedMesh { get; set; }

        // Reading mesh gives this filter its own copy of the shared mesh, as in Unity.
        public Mesh mesh
        {
            get
            {
                if (!_ownMesh && sharedMesh != null)
                {
                    Mesh copy = sharedMesh.Clone();
                    copy.name = sharedMesh.name + " Instance";
                    sharedMesh = copy;
                }
                // With no mesh assigned, a new one is made and assigned, as in Unity.
                if (sharedMesh == null) sharedMesh = new Mesh();
                _ownMesh = true;
                return sharedMesh;
            }
            set
            {
                sharedMesh = value;
                _ownMesh = true;
            }
        }

        // A copy made by Instantiate makes its own copy of the mesh when asked.
        internal override void OnCloned()
        {
            base.OnCloned();
            _ownMesh = false;
        }
    }
}
