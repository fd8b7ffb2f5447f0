/*
 * Parameterless signal that SetupGameCommand dispatches after starting the startup services.
 */
using strange.extensions.signal.impl;

namespace jalvabex.prirovex.sharedcomponents.core {
    public class StartSignal : Signal {
        public StartSignal () {}
	}
}
