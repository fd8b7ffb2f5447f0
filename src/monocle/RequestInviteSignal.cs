/*
 * Signal whose dispatch runs RequestInviteCommand with a RequestInviteParams.
 */
namespace jalvabex.prirovex.monocle
{
	using strange.extensions.signal.impl;

	public class RequestInviteSignal<T> : Signal<T> {}
}
