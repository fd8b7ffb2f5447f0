/*
 * Two-argument signal, bound with a conversation step and an Action.
 */
using strange.extensions.signal.impl;

namespace jalvabex.prirovex.monocle
{
    public class ShowMissionConvoPopupViewSignal<T, U> : Signal<T, U>
    {
    }
}
