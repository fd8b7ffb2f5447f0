using UnityEngine;

namespace jalvabex.prirovex.sharedcomponents.popupmanager
{
	/// <summary>
	/// The "talking to the server" panel shown while a request runs; with the debug panel enabled
	/// it also shows its debug part.
	/// </summary>
	public class SyncServerPanelOrg : MonoBehaviour
	{
		[SerializeField]
		private GameObject debugInfo;

		public void Show(PopupManagerView parent, bool showDebugInfo)
		{
			gameObject.SetActive(true);
			if (debugInfo != null)
			{
				debugInfo.SetActive(showDebugInfo);
			}
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}
	}
}
