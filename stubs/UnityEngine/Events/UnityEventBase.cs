// Stand-in for Unity: UnityEngine.Events.UnityEventBase (the listener list shared by all UnityEvents).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public abstract class UnityEventBase
    {
        internal readonly List<Delegate> listeners = new List<Delegate>();

        public void RemoveAllListeners() => listeners.Clear();

        // Listeners added or removed while the event runs take effect on the next Invoke, as in Unity.
        internal Delegate[] Snapshot() => listeners.ToArray();
    }
}
