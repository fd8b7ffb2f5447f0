/*
 * A signal with one typed payload; the context binds it with string.
 */
using strange.extensions.signal.impl;

namespace jalvabex.prirovex.monocle
{
    public class CampaignMissionModelSelectedSignal<T> : Signal<T>
    {
		public CampaignMissionModelSelectedSignal() { }
	}
}
