using UnityEngine;

using strange.extensions.signal.impl;

namespace jalvabex.prirovex.monocle
{
	/// <summary>
	/// Signal carrying the parameters for raising a card's equipment level.
	/// </summary>
	public class IncreaseEquipmentLevelOnCardSignal<T> : Signal<T>
	{
	}
}
