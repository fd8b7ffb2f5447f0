// Stand-in for Unity: UnityEngine.WaitForFixedUpdate (resumes at the start of the next frame).
namespace UnityEngine
{
    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }
}
