// Replaces StrangeIoC: the context the game's contexts extend: injection, signal commands and
// mediation. The command binder is whatever ICommandBinder is bound to at the time it is asked for.
// The views under the context view that have not registered yet (they woke before it) are mediated once the
// context's bindings are mapped.
using strange.extensions.command.api;
using strange.extensions.command.impl;
using strange.extensions.context.api;
using strange.extensions.mediation.api;
using strange.extensions.mediation.impl;
using UnityEngine;

namespace strange.extensions.context.impl
{
    public class MVCSContext : CrossContext
    {
        private MediationBinder mediation;

        public MVCSContext(MonoBehaviour view) : base(view)
        {
        }

        public ICommandBinder commandBinder
        {
            get { return injectionBinder.GetInstance<ICommandBinder>(); }
        }

        public IMediationBinder mediationBinder
        {
            get { return mediation; }
        }

        protected override void addCoreComponents()
        {
            base.addCoreComponents();
            mediation = new MediationBinder(Binder);
            Binder.Bind(typeof(GameObject)).ToValue(contextView.gameObject).ToName(ContextKeys.CONTEXT_VIEW);
            Binder.Bind(typeof(ICommandBinder)).To<SignalCommandBinder>().ToSingleton();
            Binder.Bind(typeof(IMediationBinder)).ToValue(mediation);
        }

        /// <summary>Fills the context view's own [Inject] members, once every binding is mapped.</summary>
        protected override void postBindings()
        {
            base.postBindings();
            Binder.InjectInto(contextView, null);
            // The views under the context view that have not registered yet (inactive ones included) are mediated now.
            foreach (View view in contextView.GetComponentsInChildren<View>(true))
            {
                if (!view.registeredWithContext && view.GetComponentInParent<ContextView>() == contextView)
                {
                    mediation.Mediate(view);
                }
            }
        }

        /// <summary>
        /// Registers a view with the context of the nearest ContextView above it, else the first
        /// context whose view is still alive. Without any context the view stays unregistered.
        /// </summary>
        internal static void Register(View view)
        {
            MVCSContext context = null;
            for (Transform t = view.transform; t != null && context == null; t = t.parent)
            {
                ContextView holder = t.gameObject.GetComponent<ContextView>();
                if (holder != null)
                {
                    context = holder.context as MVCSContext;
                }
            }
            for (int i = 0; i < contexts.Count && context == null; i++)
            {
                if (contexts[i].contextView != null)
                {
                    context = contexts[i] as MVCSContext;
                }
            }
            if (context != null)
            {
                context.mediation.Mediate(view);
            }
        }
    }
}
