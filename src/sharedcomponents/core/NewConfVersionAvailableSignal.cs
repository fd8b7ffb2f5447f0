using strange.extensions.signal.impl;

namespace jalvabex.prirovex.sharedcomponents.core
{
	/// <summary>
	/// Dispatched when the game server reports a configuration version other than the loaded one.
	/// </summary>
	public class NewConfVersionAvailableSignal : Signal
	{
	}
}
