/*
 * Wires the inbox screen into the injection framework. mapBindings pairs InboxView with its
 * mediator, binds two signals as single shared instances, and ties the discard and claim signals
 * to the commands they run. addCoreComponents and Launch add nothing.
 */
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.sharedcomponents.core;
using strange.extensions.command.api;
using strange.extensions.command.impl;
using strange.extensions.injector.api;
using strange.extensions.mediation.api;
using UnityEngine;

namespace jalvabex.prirovex.monocle
{
	public class InboxViewContextInitializer : IContextInitializer
	{		
		public InboxViewContextInitializer ()
		{
		}

		#region IContextInitializer implementation

		public void addCoreComponents (IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
		{ 
			//this is where you would add your core module dependencies, such as factories, services, helpers, etc.
		}

		public void mapBindings (IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
		{
			//map your mediators here...
			mediationBinder.Bind<InboxView>().To<InboxViewMediator>();

			//map any singletons here...
			injectionBinder.Bind<ShowInboxViewSignal<NoParams>>().ToSingleton().CrossContext();
			// CrossContext shares this one instance with other contexts, so a dispatch made there
			// reaches InboxViewMediator's listener.
			injectionBinder.Bind<InboxUpdatedSignal>().ToSingleton().CrossContext();
				
			//map your commands here...
			commandBinder.Bind<DiscardAllGuildInvitesSignal<DiscardAllGuildInvitesParams>>().To<DiscardAllGuildInvitesCommand>();
			// Dispatching this signal with an InboxItemInfo runs DiscardInboxItemCommand; the
			// claim binding below works the same way with ClaimInboxItemParams.
			commandBinder.Bind<DiscardInboxItemSignal<InboxItemInfo>>().To<DiscardInboxItemCommand>();
			commandBinder.Bind<ClaimInboxItemSignal<ClaimInboxItemParams>>().To<ClaimInboxItemCommand>();

		}

		public void Launch (IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
		{
		}

		#endregion

	}
}
