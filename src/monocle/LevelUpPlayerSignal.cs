/*
 * Declares a signal type with one T payload for injection binding.
 */
using UnityEngine;

using strange.extensions.signal.impl;

namespace jalvabex.prirovex.monocle
{
	public class LevelUpPlayerSignal<T> : Signal<T> {}
}
