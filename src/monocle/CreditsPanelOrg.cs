using UnityEngine;

namespace jalvabex.prirovex.monocle
{
	/// <summary>
	/// The credits panel opened from the settings popup.
	/// </summary>
	public class CreditsPanelOrg : MonoBehaviour
	{
		public void Show(SettingsPopupView parent)
		{
			gameObject.SetActive(true);
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}
	}
}
