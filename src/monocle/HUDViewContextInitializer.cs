/*
 * Registers HUD bindings for a context. HUDView is mediated by HUDViewMediator, and three HUD
 * navigation signals are bound as cross-context singletons. addCoreComponents and Launch do
 * nothing.
 */
using strange.extensions.injector.api;
using strange.extensions.command.api;
using strange.extensions.mediation.api;
using UnityEngine;
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle
{
	public class HUDViewContextInitializer : IContextInitializer 
	{
		#region IContextInitializer implementation
		public void addCoreComponents (IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
		{
			// No additional core components needed 
		}

		public void mapBindings (IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
		{

			mediationBinder.Bind<HUDView>().To<HUDViewMediator>();
			// CrossContext makes this one instance injectable in other contexts, so a dispatch
			// there reaches the HUD listeners here.
			injectionBinder.Bind< NavBackButtonTriggered<bool> >().ToSingleton().CrossContext();
			injectionBinder.Bind<HomeButtonTriggeredSignal>().ToSingleton().CrossContext();
			injectionBinder.Bind<ShowHudNavBackButtonSignal<bool,string> >().ToSingleton().CrossContext();
		}

		public void Launch (IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
		{
		}
		#endregion

	}
}
