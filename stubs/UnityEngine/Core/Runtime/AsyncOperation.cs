// Stand-in for Unity: UnityEngine.AsyncOperation (yieldable; done when its work is done).
namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal bool done;

        internal AsyncOperation() { }
        internal AsyncOperation(bool done) { this.done = done; }

        public virtual bool isDone => done;
        public float progress => isDone ? 1f : 0f;

        internal override bool KeepWaiting => !isDone;
    }
}
