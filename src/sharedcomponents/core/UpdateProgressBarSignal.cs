/*
 * Two-argument signal; SetupGameCommand sends the progress fraction and an empty string through
 * it.
 */
using strange.extensions.signal.impl;

namespace jalvabex.prirovex.sharedcomponents.core {
    public class UpdateProgressBarSignal<T, U> : Signal<T, U> {
        public UpdateProgressBarSignal () {}
    }
}
