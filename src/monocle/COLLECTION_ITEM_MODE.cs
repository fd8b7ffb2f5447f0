/*
 * Enumerates two collection item modes, GRID and CAROUSEL; GRID is the zero default.
 */
using UnityEngine;

namespace jalvabex.prirovex.monocle
{
	public enum COLLECTION_ITEM_MODE
	{
		GRID,
		CAROUSEL
	}

}
