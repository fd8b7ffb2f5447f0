/*
 * One-argument signal; the initializer binds it with SplashScreenViewParams as a cross-context
 * singleton.
 */
using strange.extensions.signal.impl;

namespace jalvabex.prirovex.sharedcomponents.core {
    public class ShowSplashScreenSignal<P> : Signal<P> {
        public ShowSplashScreenSignal () {}
    }
}
