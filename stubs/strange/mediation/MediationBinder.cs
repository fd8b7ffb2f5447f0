// Replaces StrangeIoC: the mediation binder of a context. Mediating a view injects it, adds each bound
// mediator component to its GameObject, injects the mediator (the view answers [Inject] members of
// its type) and calls OnRegister; removing it calls the mediators' OnRemove.
using System;
using System.Collections.Generic;
using strange.extensions.injector.impl;
using strange.extensions.mediation.api;

namespace strange.extensions.mediation.impl
{
    internal class MediationBinder : IMediationBinder
    {
        private readonly InjectionBinder injectionBinder;
        private readonly Dictionary<Type, MediationBinding> bindings = new Dictionary<Type, MediationBinding>();

        internal MediationBinder(InjectionBinder injectionBinder)
        {
            this.injectionBinder = injectionBinder;
        }

        public IMediationBinding Bind<T>()
        {
            MediationBinding binding;
            if (!bindings.TryGetValue(typeof(T), out binding))
            {
                binding = new MediationBinding();
                bindings[typeof(T)] = binding;
            }
            return binding;
        }

        internal void Mediate(View view)
        {
            view.registeredWithContext = true;
            injectionBinder.InjectInto(view, null);

            // The binding of the view's own type, else of its nearest bound base type.
            MediationBinding binding = null;
            Dictionary<Type, object> viewByType = new Dictionary<Type, object>();
            for (Type t = view.GetType(); t != typeof(View); t = t.BaseType)
            {
                viewByType[t] = view;
                if (binding == null)
                {
                    bindings.TryGetValue(t, out binding);
                }
            }
            if (binding == null)
            {
                return;
            }
            foreach (Type mediatorType in binding.mediators)
            {
                Mediator mediator = (Mediator)view.gameObject.AddComponent(mediatorType);
                view.mediators.Add(mediator);
                injectionBinder.InjectInto(mediator, viewByType);
                mediator.OnRegister();
            }
        }

        internal static void Unmediate(View view)
        {
            foreach (Mediator mediator in view.mediators.ToArray())
            {
                mediator.OnRemove();
            }
            view.mediators.Clear();
        }
    }
}
