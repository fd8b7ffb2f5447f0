// Replaces StrangeIoC: what every signal shares: its listeners, called in the order added, and after them the
// commands bound to it (a mediator hears a signal before the command it starts runs: AT_MainViewMediator
// hides the admin view on StartSignal, and AT_StartCommand then shows it). A listener added during a
// dispatch is first called on the next one; one removed during a dispatch is not called.
using System;
using System.Collections.Generic;
using System.Linq;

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

        internal void AddDelegate(Delegate key, Action<object[]> call, bool once, bool command = false)
        {
            foreach (Listener listener in listeners)
            {
                if (listener.key.Equals(key))
                {
                    return;
                }
            }
            listeners.Add(new Listener { key = key, call = call, once = once, command = command });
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
            Listener[] now = listeners.ToArray();
            foreach (Listener listener in now.Where(l => !l.command).Concat(now.Where(l => l.command)))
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
            internal bool command;
        }
    }
}
