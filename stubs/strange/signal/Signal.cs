// Replaces StrangeIoC: a signal without parameters.
using System;

namespace strange.extensions.signal.impl
{
    /// <summary>
    /// Once listeners run in adding order, not last as in StrangeIoC.
    /// </summary>
    public class Signal : BaseSignal
    {
        public Signal()
        {
        }

        public void AddListener(Action listener)
        {
            AddDelegate(listener, args => listener(), false);
        }

        public void AddOnce(Action listener)
        {
            AddDelegate(listener, args => listener(), true);
        }

        public void RemoveListener(Action listener)
        {
            RemoveDelegate(listener);
        }

        public void Dispatch()
        {
            Invoke(new object[] {  });
        }
    }
}
