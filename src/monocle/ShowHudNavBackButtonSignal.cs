/*
 * Strange signal with a B and an S payload, which HUDView.ShowNavBackButton receives.
 */
using strange.extensions.signal.impl;

namespace jalvabex.prirovex.monocle
{
    public class ShowHudNavBackButtonSignal<B, S> : Signal<B, S>
	{
	}
}
