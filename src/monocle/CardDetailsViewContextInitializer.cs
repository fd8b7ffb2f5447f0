/*
 * Registers the card-details wiring with the StrangeIoC context: the view gets its mediator, the
 * show-view signal becomes one shared instance, and upgrade requests are routed to a command. Only
 * mapBindings does any work; the other two hooks are empty.
 */
using UnityEngine;
using jalvabex.prirovex.sharedcomponents.core;
using strange;
using strange.extensions.command.api;
using strange.extensions.command.impl;
using strange.extensions.context.api;
using strange.extensions.context.impl;
using strange.extensions.injector.api;
using strange.extensions.mediation.api;
using strange.extensions.mediation.impl;

namespace jalvabex.prirovex.monocle
	{
	public class CardDetailsViewContextInitializer : IContextInitializer
		{
		public void addCoreComponents (IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
			{
			}

		public void mapBindings (IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
			{
			mediationBinder.Bind<CardDetailsView> ().To<CardDetailsViewMediator> ();

			// CrossContext singleton means every context injecting this signal receives the same
			// instance, so a dispatch from another context reaches listeners here.
			injectionBinder.Bind<ShowCardDetailsViewSignal<CardDetailsViewParams>> ().ToSingleton ().CrossContext ();

			// Dispatching this signal runs UpgradeSkillCommand, with the signal's payload injected
			// into the command as its UpgradeSkillParams.
			commandBinder.Bind<UpgradeSkillSignal<UpgradeSkillParams>> ().To<UpgradeSkillCommand> ();
			}

		public void Launch (IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
			{
			}
		}
	}
