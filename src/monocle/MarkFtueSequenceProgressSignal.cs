/*
 * Declares a signal type with a single T payload.
 */
using UnityEngine;

using strange.extensions.signal.impl;

namespace jalvabex.prirovex.monocle
{
	public class MarkFtueSequenceProgressSignal<T> : Signal<T> {}
}
