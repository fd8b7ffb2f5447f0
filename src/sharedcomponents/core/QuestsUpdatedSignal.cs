using strange.extensions.signal.impl;

namespace jalvabex.prirovex.sharedcomponents.core
{
	/// <summary>
	/// Dispatched after the player's quest progress has changed.
	/// </summary>
	public class QuestsUpdatedSignal : Signal
	{
	}
}
