using UnityEngine;
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle
{
	public interface IStoreOrg : IViewOrganizer
	{
		StoreDefinitionListInfo storeInfo { get; set; }
	}

	#region enums

	/// <summary>
	/// Decides how a store item's price is shown: best deal, sale price, or regular.
	/// </summary>
	public enum PromoMode
	{
		/// <summary>
		/// Player is seeing a flooding starter deck
		/// </summary>
		BEST_DEAL,
		/// <summary>
		/// The store item has a sale price
		/// </summary>
		DISCOUNTED,
		/// <summary>
		/// No Best deal, No Sale
		/// </summary>
		REGULAR
	}

    public enum QuestAvailabilityRequirementsType
    {
        /// <summary>
        /// UNKNOWN is the zero value, so any field of this type that is never assigned reads as
        /// UNKNOWN.
        /// </summary>
        UNKNOWN,
        PlayerHasLevel,
        PlayerHasCard,
        PlayerHasCompletedQuest,
        PlayerHasGuild,
        PlayerHasCompletedMission,
        PlayerHasQtyOfCardsOfType,
        EventIsActive,
        PlayerInFTUEVariant,
        PlayerDoesNotExceedLevel
    }

	#endregion
}
