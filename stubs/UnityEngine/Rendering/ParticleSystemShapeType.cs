// Stand-in for Unity: UnityEngine.ParticleSystemShapeType.
namespace UnityEngine
{
    public enum ParticleSystemShapeType
    {
        Cone = 4,
        SkinnedMeshRenderer = 14,
    }
}
