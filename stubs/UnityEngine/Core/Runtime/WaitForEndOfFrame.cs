// Stand-in for Unity: UnityEngine.WaitForEndOfFrame (resumes after LateUpdate of the frame).
namespace UnityEngine
{
    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }
}
