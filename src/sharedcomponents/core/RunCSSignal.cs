/*
 * Here CSInstructionsInfo is a type parameter that shadows the class of that name.
 */
using strange.extensions.signal.impl;

namespace jalvabex.prirovex.sharedcomponents.core {
    public class RunCSSignal<CSInstructionsInfo> : Signal<CSInstructionsInfo> {
        public RunCSSignal () {}
    }
}
