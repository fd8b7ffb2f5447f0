/*
 * Signal carrying one payload of type T for opening the card-details view.
 */
using strange;
using strange.extensions.signal.impl;

namespace jalvabex.prirovex.monocle
    {
    public class ShowCardDetailsViewSignal<T> : Signal<T>
        {
		public ShowCardDetailsViewSignal ()
			{
			}
        }
    }
