/*
 * A Strange signal that carries a single payload of type T.
 */
using strange.extensions.signal.impl;
using jalvabex.prirovex.monocle;

namespace jalvabex.prirovex.monocle
{
	public class ShowRewardRoomViewSignal<T> : Signal<T>
	{
		public ShowRewardRoomViewSignal()
		{
		}
	}
}
