using strange.extensions.signal.impl;

namespace jalvabex.prirovex.sharedcomponents.core
{
	/// <summary>
	/// Dispatched when the game server refuses this client version (APP_VERSION_UPDATE_REQUIRED).
	/// </summary>
	public class ClientUpgradeRequiredSignal : Signal
	{
	}
}
