/*
 * Signal carrying one value; AnalyticsInstructionsInfo here is a type parameter name, not a
 * concrete type.
 */
using strange.extensions.signal.impl;

namespace jalvabex.prirovex.sharedcomponents.core {
    public class RunAnalyticsSignal<AnalyticsInstructionsInfo> : Signal<AnalyticsInstructionsInfo> {
        public RunAnalyticsSignal () {}
    }
}
