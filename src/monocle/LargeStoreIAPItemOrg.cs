/*
 * Large store tile for a real-money product. PopulateCosts hides the currency icon and shows the
 * store's localized price string. The existing price text is kept when the product or its metadata
 * cannot be found.
 */
using jalvabex.prirovex.sharedcomponents.audiomanager;
using jalvabex.prirovex.sharedcomponents.core;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

namespace jalvabex.prirovex.monocle
{
    public class LargeStoreIAPItemOrg : BaseStoreItemOrg
	{
		public override void Populate (IViewOrganizerParameter p)
		{
			base.Populate (p);
		}

		protected override void PopulateCosts ()
		{
			if (currency != null)
            {
                currency.gameObject.SetActive(false);
			}

			Product product = parameters.storePurchasingService.GetProductByProductID (sdi.productID);

			string itemPrice = product != null && product.metadata != null ? product.metadata.localizedPriceString : null;

			if (itemPrice != null) {
				this.price.text = itemPrice;
			}
        }
    }
}
