/*
 * IViewParams holder: a daily flag plus a deep-link event definition and group name.
 */
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle
{
    public class EventsViewParams : IViewParams
    {
        public bool showDaily;
        public EventDefinitionInfo deeplinkEventDefinitionInfo;
        public string deepLinkGroup;
    }
}
