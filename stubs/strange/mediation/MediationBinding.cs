// Replaces StrangeIoC: a view type bound to its mediator types, in the order bound.
using System;
using System.Collections.Generic;
using strange.extensions.mediation.api;

namespace strange.extensions.mediation.impl
{
    internal class MediationBinding : IMediationBinding
    {
        internal readonly List<Type> mediators = new List<Type>();

        public IMediationBinding To<T>()
        {
            if (!mediators.Contains(typeof(T)))
            {
                mediators.Add(typeof(T));
            }
            return this;
        }
    }
}
