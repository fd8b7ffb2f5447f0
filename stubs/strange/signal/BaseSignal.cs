// Replaces StrangeIoC: what every signal shares: its listeners, called in the order added. A listener
// added during a dispatch is first called on the next one; one removed during a dispatch is not called.
using System;
using System.Collections.Generic;

namespace strange.extensions.signal.impl
{
    public abstract class BaseSignal
    {
        internal readonly Type[] parameterTypes;
        private readonly List<Listener> listeners = new List<Listener>();

        internal BaseSignal(params Type[] parameterTypes)
        {
            this.parameterTypes = parameterTypes;
        }

        internal void AddDelegate(Delegate key, Action<object[]> call, bool once)
        {
            foreach (Listener listener in listeners)
            {
                if (listener.key.Equals(key))
                {
                    return;
                }
            }
            listeners.Add(new Listener { key = key, call = call, once = once });
        }

        internal void RemoveDelegate(Delegate key)
        {
            for (int i = 0; i < listeners.Count; i++)
            {
                if (listeners[i].key.Equals(key))
                {
                    listeners[i].removed = true;
                    listeners.RemoveAt(i);
                    return;
                }
            }
        }

        internal void Invoke(object[] args)
        {
            foreach (Listener listener in listeners.ToArray())
            {
                if (listener.removed)
                {
                    continue;
                }
                if (listener.once)
                {
                    RemoveDelegate(listener.key);
                }
                listener.call(args);
            }
        }

        private class Listener
        {
            internal Delegate key;
            internal Action<object[]> call;
            internal bool once;
            internal bool removed;
        }
    }
}
