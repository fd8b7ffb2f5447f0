/*
 * Registers the terms-of-service popup: its view gets its mediator, and the show and confirm
 * signals are bound as singletons shared across contexts, so other contexts can fire or listen to
 * them. The other two setup hooks do nothing.
 */
using strange.extensions.mediation.api;
using strange.extensions.injector.api;
using strange.extensions.command.api;
using jalvabex.prirovex.sharedcomponents.core;
using UnityEngine;

/// <summary>
/// Declared outside the namespace, so code refers to it by its bare name.
/// </summary>
public class ConfirmTermsOfServiceSignal : strange.extensions.signal.impl.Signal
{
}

namespace jalvabex.prirovex.monocle
{
    public class ShowTermsOfServicePopupViewSignal : strange.extensions.signal.impl.Signal
    {
    }

    public class TermsOfServicePopupViewContextInitializer : IContextInitializer
	{
        public void addCoreComponents(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
        {
        }

        public void mapBindings(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
		{
            mediationBinder.Bind<TermsOfServicePopupView>().To<TermsOfServicePopupViewMediator>();
            injectionBinder.Bind<ShowTermsOfServicePopupViewSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<ConfirmTermsOfServiceSignal>().ToSingleton().CrossContext();
		}

		public void Launch(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
        {
		}
	}
}
