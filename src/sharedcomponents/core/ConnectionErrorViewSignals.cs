/*
 * Parameterless signals for three error popups, plus a generic one carrying a value for the forced
 * upgrade popup.
 */
using strange.extensions.signal.impl;

namespace jalvabex.prirovex.sharedcomponents.core
{
	public class ShowConnectionErrorPopupSignal : Signal
	{

	}

	public class ShowForceUpgradePopupSignal<T> : Signal<T>
    {

	}

	public class ShowMaintenanceModePopupSignal : Signal
    {

	}

	public class ShowSessionExpiredPopupSignal : Signal
	{

	}
}
