/*
 * Store tile for a real-money product. Populate defers to BaseStoreItemOrg, and PopulateCosts
 * shows the store's localized price string. The price label is left unchanged when the product or
 * its metadata is missing.
 */
using jalvabex.prirovex.sharedcomponents.core;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

namespace jalvabex.prirovex.monocle
{
    public class HalfStoreIAPItemOrg : BaseStoreItemOrg
	{
		public override void Populate (IViewOrganizerParameter p)
		{
			base.Populate (p);
		}

        protected override void PopulateCosts()
        {
            Product product = parameters.storePurchasingService.GetProductByProductID(sdi.productID);

            if (product != null && product.metadata != null)
            {
                this.price.text = product.metadata.localizedPriceString;
            }
        }
    }
}
