// Stand-in for Unity: UnityEngine.Coroutine (a running coroutine: a stack of nested IEnumerators).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitingOn;
        internal float resumeAt;
        internal int yieldFrame;
        internal bool yieldedAtEndOfFrame;
        internal bool done;

        internal Coroutine() { }

        internal override bool KeepWaiting => !done;
    }
}
