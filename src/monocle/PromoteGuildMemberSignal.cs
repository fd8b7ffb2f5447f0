/*
 * Signal whose dispatch runs PromoteGuildMemberCommand with its params.
 */
namespace jalvabex.prirovex.monocle
{
	using strange.extensions.signal.impl;

	public class PromoteGuildMemberSignal<T> : Signal<T> {}
}
