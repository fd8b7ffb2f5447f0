/*
 * Parameterless signal that the context initializer binds as a cross-context singleton.
 */
using strange.extensions.signal.impl;

namespace jalvabex.prirovex.sharedcomponents.core {
    public class PlayerModelUpdatedSignal : Signal {

        public PlayerModelUpdatedSignal() {}
    }
}
