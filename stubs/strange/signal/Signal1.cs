// Replaces StrangeIoC: a signal with one parameter.
using System;

namespace strange.extensions.signal.impl
{
    /// <summary>
    /// AddOnce listeners run in adding order; StrangeIoC calls them after AddListener ones.
    /// </summary>
    public class Signal<T> : BaseSignal
    {
        public Signal() : base(typeof(T))
        {
        }

        public void AddListener(Action<T> listener)
        {
            AddDelegate(listener, args => listener((T)args[0]), false);
        }

        public void AddOnce(Action<T> listener)
        {
            AddDelegate(listener, args => listener((T)args[0]), true);
        }

        public void RemoveListener(Action<T> listener)
        {
            RemoveDelegate(listener);
        }

        public void Dispatch(T a)
        {
            Invoke(new object[] { a });
        }
    }
}
