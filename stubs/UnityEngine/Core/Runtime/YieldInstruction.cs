// Stand-in for Unity: UnityEngine.YieldInstruction (base of the values a coroutine may yield).
namespace UnityEngine
{
    public class YieldInstruction
    {
        // True while a coroutine that yielded this must keep waiting (checked once per frame).
        internal virtual bool KeepWaiting => false;
    }
}
