/*
 * Panel variant that, besides sliding between positions and flipping its icon, makes the listed
 * buttons clickable only while open.
 */
using UnityEngine;
using UnityEngine.UI;

namespace jalvabex.prirovex.monoclesandbox
{
    public class HideableCharacterPanel : HideablePanel 
    {
		[SerializeField] private Button[] buttons = null;

	    public override void ShowPanel(bool value)
	    {
		    transform.GetComponent<RectTransform>().anchoredPosition = value ? openPosition : hidePosition;
		    // buttonImage must be assigned here, since this override uses it without a null check.
		    buttonImage.rectTransform.localRotation = value ? Quaternion.identity : Quaternion.Euler(Vector3.forward * 180f);

			if(buttons != null)
			{
				foreach(Button button in buttons)
				{
					button.interactable = value;
				}
			}

		    isOpened = value;
	    }

    }
}
