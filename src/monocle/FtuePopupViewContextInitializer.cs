/*
 * Strange IoC setup for the popup. mapBindings attaches FtuePopupViewMediator to FtuePopupView and
 * binds five signal types as cross-context singletons, so every context that injects one gets the
 * same instance and a dispatch reaches listeners in any context. addCoreComponents and Launch are
 * empty.
 */
using System;
using jalvabex.prirovex.sharedcomponents;
using jalvabex.prirovex.sharedcomponents.core;
using strange.extensions.command.api;
using strange.extensions.injector.api;
using strange.extensions.mediation.api;
using UnityEngine;

namespace jalvabex.prirovex.monocle
{
	public class FtuePopupViewContextInitializer : IContextInitializer
	{
        public void addCoreComponents(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
		{
		}

		public void mapBindings(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
		{
			mediationBinder.Bind<FtuePopupView>().To<FtuePopupViewMediator>();

			// Each closed generic type is its own binding key, so an injection point must use
			// exactly these type arguments to receive the shared instance.
			injectionBinder.Bind<ShowFtuePopupViewSignal<ShowFtuePopupViewSignalParams>>().ToSingleton().CrossContext();
			injectionBinder.Bind<ShowMissionConvoPopupViewSignal<FtueSequenceStepConversation, Action>>().ToSingleton().CrossContext();
			injectionBinder.Bind<ShowHidingPanelPopupSignal<bool>>().ToSingleton().CrossContext();
			injectionBinder.Bind<HideAnyFtuePopupViewSignal>().ToSingleton().CrossContext();
			injectionBinder.Bind<TellFtuePopupViewAboutHighlightElementSignal<FtueSequenceStepHighlight, Action<FtueSequenceStepHighlight>>>().ToSingleton().CrossContext();
		}

		public void Launch(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
		{

		}
	}
}
