/*
 * Carries the inputs for the equipment details view: a character's card state, an equipment string
 * and a slot index.
 */
using jalvabex.prirovex.sharedcomponents.core;
using UnityEngine;

namespace jalvabex.prirovex.monocle
{
	/// <summary>
	/// EquipmentDetailsView params.
	/// </summary>
	public class EquipmentDetailsViewParams: IViewParams
	{
		#region Properties
		public CardStateInfo currentCharacter;
		public string equipment;
		public int slotIndex;
		#endregion
	}
}
