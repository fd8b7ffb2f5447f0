/*
 * A one-argument signal, bound with CampaignMissionSelectViewParams as a shared cross-context
 * singleton.
 */
using strange.extensions.signal.impl;

namespace jalvabex.prirovex.monocle
{
    public class ShowCampaignMissionSelectViewSignal<T> : Signal<T>
    {
		public ShowCampaignMissionSelectViewSignal() { }
	}
}
