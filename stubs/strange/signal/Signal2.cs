// Replaces StrangeIoC: a signal with two parameters.
using System;

namespace strange.extensions.signal.impl
{
    /// <summary>
    /// Listeners added with AddOnce run in adding order, whereas StrangeIoC runs them after all
    /// AddListener ones.
    /// </summary>
    public class Signal<T, U> : BaseSignal
    {
        public Signal() : base(typeof(T), typeof(U))
        {
        }

        public void AddListener(Action<T, U> listener)
        {
            AddDelegate(listener, args => listener((T)args[0], (U)args[1]), false);
        }

        public void AddOnce(Action<T, U> listener)
        {
            AddDelegate(listener, args => listener((T)args[0], (U)args[1]), true);
        }

        public void RemoveListener(Action<T, U> listener)
        {
            RemoveDelegate(listener);
        }

        public void Dispatch(T a, U b)
        {
            Invoke(new object[] { a, b });
        }
    }
}
