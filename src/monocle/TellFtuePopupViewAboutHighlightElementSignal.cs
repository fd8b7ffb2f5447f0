/*
 * Two-argument signal, bound with a highlight step and a callback taking it.
 */
using strange.extensions.signal.impl;

namespace jalvabex.prirovex.monocle
{
    public class TellFtuePopupViewAboutHighlightElementSignal<T, U> : Signal<T, U>
    {
    }
}
