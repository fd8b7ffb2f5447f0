// Replaces StrangeIoC: a signal with three parameters.
using System;

namespace strange.extensions.signal.impl
{
    /// <summary>
    /// AddOnce and AddListener listeners run interleaved in adding order, unlike StrangeIoC, which
    /// calls once listeners last.
    /// </summary>
    public class Signal<T, U, V> : BaseSignal
    {
        public Signal() : base(typeof(T), typeof(U), typeof(V))
        {
        }

        public void AddListener(Action<T, U, V> listener)
        {
            AddDelegate(listener, args => listener((T)args[0], (U)args[1], (V)args[2]), false);
        }

        public void AddOnce(Action<T, U, V> listener)
        {
            AddDelegate(listener, args => listener((T)args[0], (U)args[1], (V)args[2]), true);
        }

        public void RemoveListener(Action<T, U, V> listener)
        {
            RemoveDelegate(listener);
        }

        public void Dispatch(T a, U b, V c)
        {
            Invoke(new object[] { a, b, c });
        }
    }
}
