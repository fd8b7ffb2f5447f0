/*
 * Generic signal carrying one payload of type T, with no extra members.
 */
using strange.extensions.signal.impl;

namespace jalvabex.prirovex.monocle
{
	public class MarkFtueSequenceStartedSignal<T> : Signal<T>
	{
	}
}
