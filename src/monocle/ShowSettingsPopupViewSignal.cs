using strange.extensions.signal.impl;

namespace jalvabex.prirovex.monocle
{
	/// <summary>
	/// Opens the settings popup.
	/// </summary>
	public class ShowSettingsPopupViewSignal : Signal {}
}
