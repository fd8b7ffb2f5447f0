// Stand-in for Unity: UnityEngine.ParticleSystemRenderer (the mesh particles are drawn with).
namespace UnityEngine
{
    public class ParticleSystemRenderer : Renderer
    {
        public Mesh mesh { get; set; }
    }
}
