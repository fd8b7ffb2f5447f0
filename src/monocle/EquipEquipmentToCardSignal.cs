/*
 * Declares a separately bindable signal type carrying one T payload.
 */
using UnityEngine;

using strange.extensions.signal.impl;

namespace jalvabex.prirovex.monocle
{
	public class EquipEquipmentToCardSignal<T> : Signal<T>
	{
	}
}
