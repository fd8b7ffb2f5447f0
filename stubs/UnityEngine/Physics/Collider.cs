// Stand-in for Unity: UnityEngine.Collider (a shape rays could hit; there is no physics scene here).
namespace UnityEngine
{
    public class Collider : Component
    {
    }
}
