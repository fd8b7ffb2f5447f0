/*
 * Declares the campaign, sector and mission IDs sent when showing or switching the campaign 3D
 * view, and the two generic signals that carry them.
 */
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle
{
    public class Campaign3DViewParams : IViewParams
    {
        public string campaignID;
        public string sectorID;
        public string missionID;
        /// <summary>
        /// Defaults to true when a sender leaves it unset.
        /// </summary>
        public bool shouldShow = true;
    }
    public class ShowCampaign3DViewSignal<T> : strange.extensions.signal.impl.Signal<T>{};
    public class SetCampaign3DViewSideSignal<T> : strange.extensions.signal.impl.Signal<T>{};
}
