/*
 * Signal carrying a single value of type T to its listeners.
 */
using strange.extensions.signal.impl;

namespace jalvabex.prirovex.sharedcomponents.core {
    public class UpdatePlayerModelSignal<T> : Signal<T> {
        public UpdatePlayerModelSignal () {}
    }
}
