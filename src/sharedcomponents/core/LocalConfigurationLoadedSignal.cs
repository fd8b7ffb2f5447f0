using strange.extensions.signal.impl;

namespace jalvabex.prirovex.sharedcomponents.core
{
	/// <summary>
	/// Dispatched once the local configuration files have been loaded.
	/// </summary>
	public class LocalConfigurationLoadedSignal : Signal
	{
	}
}
