/*
 * Declares a signal type carrying one payload of type T.
 */
using UnityEngine;

using strange.extensions.signal.impl;

namespace jalvabex.prirovex.monocle
{
	public class CraftAndEquipSignal<T> : Signal<T>
	{
	}
}
