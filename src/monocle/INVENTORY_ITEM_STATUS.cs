/*
 * Inventory item statuses numbered from one, so a zero value matches no named member.
 */
namespace jalvabex.prirovex.monocle
{
	public enum INVENTORY_ITEM_STATUS
	{
		AVAILABLE = 1,
		REGENERATING,
		RESTING,
		PENDING_RESET,
	}
}
