using UnityEngine;

using strange.extensions.signal.impl;

namespace jalvabex.prirovex.monocle
{
	/// <summary>
	/// Signal carrying the parameters for marking a tutorial sequence complete.
	/// </summary>
	public class MarkFtueSequenceCompleteSignal<T> : Signal<T> {}
}
