/*
 * Large store tile whose OnButton override takes no action on a click, whether or not a purchase
 * callback is set.
 */
using jalvabex.prirovex.sharedcomponents.core;
using UnityEngine;
using UnityEngine.UI;
using jalvabex.prirovex.sharedcomponents.audiomanager;
using UnityEngine.Purchasing;

namespace jalvabex.prirovex.monocle
{
    public class LargeSingleStoreItemOrg : LargeStoreItemOrg
    {
		public override void OnButton ()
		{
			if (parameters != null && parameters.OnPurchaseItem != null) { }
		}
	}
}
