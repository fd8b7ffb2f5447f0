/*
 * Shows bestDealIcon only for PromoMode.BEST_DEAL and hides it for any other mode; the stored mode
 * is kept, and a missing icon is skipped.
 */
using UnityEngine;
using UnityEngine.UI;

namespace jalvabex.prirovex.monocle
{
	public class PromoOrg : MonoBehaviour
	{
		public Image bestDealIcon;
		protected PromoMode mode;

		public void SetValue(PromoMode mode) {
			this.mode = mode;
			switch (mode) {
				case PromoMode.BEST_DEAL:
					if (bestDealIcon!=null) {
						bestDealIcon.gameObject.SetActive(true);
					}
				break;
				default:
					if (bestDealIcon!=null) {
						bestDealIcon.gameObject.SetActive(false);
					}
				break;
			}
		}
	}
}
