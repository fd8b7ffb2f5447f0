// Replaces StrangeIoC: a signal with four parameters.
using System;

namespace strange.extensions.signal.impl
{
    /// <summary>
    /// Listeners added by AddOnce are called among the others in adding order; StrangeIoC calls
    /// every AddListener listener before them.
    /// </summary>
    public class Signal<T, U, V, W> : BaseSignal
    {
        public Signal() : base(typeof(T), typeof(U), typeof(V), typeof(W))
        {
        }

        public void AddListener(Action<T, U, V, W> listener)
        {
            AddDelegate(listener, args => listener((T)args[0], (U)args[1], (V)args[2], (W)args[3]), false);
        }

        public void AddOnce(Action<T, U, V, W> listener)
        {
            AddDelegate(listener, args => listener((T)args[0], (U)args[1], (V)args[2], (W)args[3]), true);
        }

        public void RemoveListener(Action<T, U, V, W> listener)
        {
            RemoveDelegate(listener);
        }

        public void Dispatch(T a, U b, V c, W d)
        {
            Invoke(new object[] { a, b, c, d });
        }
    }
}
