using strange.extensions.signal.impl;

namespace jalvabex.prirovex.sharedcomponents.core
{
	/// <summary>
	/// Dispatched when the game server refuses the loaded configuration version (CONFIGURATION_UPDATE_REQUIRED).
	/// </summary>
	public class ConfUpgradeRequiredSignal : Signal
	{
	}
}
