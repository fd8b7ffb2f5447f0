/*
 * Panel variant that turns camera input off while open and back on when closed.
 */
using UnityEngine;
using UnityEngine.UI;

namespace jalvabex.prirovex.monoclesandbox
{
	public class HideableLightPanel : HideablePanel
	{
		private CameraInputControl inputControl;

		public override void ShowPanel(bool value)
		{
			transform.GetComponent<RectTransform>().anchoredPosition = value ? openPosition : hidePosition;
			buttonImage.rectTransform.localRotation = value ? Quaternion.identity : Quaternion.Euler(Vector3.forward * 180f);
			
			if (inputControl == null)
			{
				inputControl = GameObject.FindObjectOfType<CameraInputControl>();
			}
			// Opening disables input at once; closing re-enables it only at end of frame. The
			// first call, from Start, needs a CameraInputControl in the scene.
			inputControl.ToggleInput(!value, !value);

			isOpened = value;
		}
	}
}
