/*
 * Declares generic StrangeIoC signals for showing each kind of popup. None of them adds members to
 * Signal<T>, so whoever binds or dispatches a signal chooses its payload type.
 */
using strange.extensions.signal.impl;

namespace jalvabex.prirovex.sharedcomponents.popupmanager
{
	public class ShowNotificationsPopupSignal<T> : Signal<T>
	{
	}

	public class ShowPopup1ChoiceSignal<T> : Signal<T>
	{
	}

	public class ShowPopup2ChoiceSignal<T> : Signal<T>
	{
	}

	public class ShowPopupAccountConflict<T> : Signal<T>
	{
	}

	public class ShowPopupFtueSignal<T> : Signal<T>
	{
	}

	public class ShowPopupManagerViewSignal<T> : Signal<T>
	{
	}

	public class ShowPopupTextInputSignal<T> : Signal<T>
	{
	}

	public class ShowServerSyncPopupSignal<T> : Signal<T>
	{
	}

	public class ShowSimpleMessagePopupSignal<T> : Signal<T>
	{
	}

	public class ShowSkillUpgradePanelSignal<T> : Signal<T>
	{
	}
}
