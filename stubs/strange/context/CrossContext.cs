// Replaces StrangeIoC: a context with an injection binder; bindings marked CrossContext are seen by
// every context.
using strange.extensions.injector.api;
using strange.extensions.injector.impl;
using UnityEngine;

namespace strange.extensions.context.impl
{
    public class CrossContext : Context
    {
        // Initialized before the base constructor runs the phases.
        private readonly InjectionBinder binder = new InjectionBinder();

        public CrossContext(MonoBehaviour view) : base(view)
        {
        }

        public IInjectionBinder injectionBinder
        {
            get { return binder; }
        }

        internal InjectionBinder Binder
        {
            get { return binder; }
        }

        protected override void addCoreComponents()
        {
            base.addCoreComponents();
            binder.Bind(typeof(IInjectionBinder)).ToValue(binder);
        }
    }
}
