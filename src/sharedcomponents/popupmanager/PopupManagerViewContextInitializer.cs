using System;
using strange.extensions.command.api;
using strange.extensions.injector.api;
using strange.extensions.mediation.api;
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.sharedcomponents.popupmanager
{
	/// <summary>
	/// Binds the popup manager view to its mediator and shares every popup signal as a
	/// cross-context singleton, so any view or command can open a popup.
	/// </summary>
	public class PopupManagerViewContextInitializer : IContextInitializer
	{
		public void addCoreComponents(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
		{
		}

		public void mapBindings(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
		{
			mediationBinder.Bind<PopupManagerView>().To<PopupManagerViewMediator>();

			// The generic arguments must match the injections exactly, or the bindings do not
			// resolve.
			injectionBinder.Bind<ShowSimpleMessagePopupSignal<PanelSimpleMessageOrgParams>>().ToSingleton().CrossContext();
			injectionBinder.Bind<ShowPopup1ChoiceSignal<Panel1ChoiceInfo>>().ToSingleton().CrossContext();
			injectionBinder.Bind<ShowPopup2ChoiceSignal<Panel2ChoiceInfo>>().ToSingleton().CrossContext();
			injectionBinder.Bind<ShowPopupTextInputSignal<PanelTextInputParams>>().ToSingleton().CrossContext();
			injectionBinder.Bind<ShowPopupFtueSignal<string>>().ToSingleton().CrossContext();
			injectionBinder.Bind<ShowPopupAccountConflict<AccountConflictParams>>().ToSingleton().CrossContext();
			injectionBinder.Bind<ShowServerSyncPopupSignal<bool>>().ToSingleton().CrossContext();
			injectionBinder.Bind<ShowNotificationsPopupSignal<Action>>().ToSingleton().CrossContext();
		}

		public void Launch(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
		{
		}
	}
}
