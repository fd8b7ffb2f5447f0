using System;
using System.Collections.Generic;


namespace jalvabex.prirovex.monocle
{
	/// A CardInfo is an abstraction of a unique instance of a card in the players hand.
	///
	/// You can think of each card instance as a logical instace of a card, as opposed to
	/// a physical instance. As of right now, all cards are created with character and card art
	/// loaded into the game in advance. So the card instances are just pure data. This is an
	/// intention, and may change in the future.
	[Serializable]
	public class CardInfo
	{
		public CardInfo ()
		{}

		// Properties
		public string cardID {get; set;}
		public int xp {get; set;}
		public int evoLevel {get; set;}
		public Dictionary<string, int> skillLevels {get; set;}
		public int equipmentLevel {get; set;}
		public List<bool> equipmentAtSlots {get; set;}

		// Methods
		public bool HasEquipmentAtSlot(int slotIndex)
		{
			if ( equipmentAtSlots == null || equipmentAtSlots.Count <= slotIndex || slotIndex < 0 )
			{
				return false;
			}

			return equipmentAtSlots[ slotIndex ];
		}
	}
}
