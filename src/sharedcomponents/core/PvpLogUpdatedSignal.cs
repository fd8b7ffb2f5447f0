using strange.extensions.signal.impl;

namespace jalvabex.prirovex.sharedcomponents.core
{
	/// <summary>
	/// Dispatched after the PvP activity log has been fetched and stored in the player service.
	/// </summary>
	public class PvpLogUpdatedSignal : Signal
	{
	}
}
