/*
 * Signal whose dispatch runs RevokeGuildInviteCommand with its params.
 */
namespace jalvabex.prirovex.monocle
{
	using strange.extensions.signal.impl;

	public class RevokeGuildInviteSignal<T> : Signal<T> {}
}
