/*
 * Slides a UI panel between an open and a hidden anchored position and turns its button icon
 * upright when open or upside down when hidden. Start captures the open position from the current
 * layout unless a fixed one is set, then applies the starting state. Overrides of ShowPanel must
 * keep isOpened current for TogglePanel.
 */
using UnityEngine;
using UnityEngine.UI;

namespace jalvabex.prirovex.monoclesandbox
{
    public class HideablePanel : MonoBehaviour 
    {
        [SerializeField] protected bool useOpenPositionField = false;
        [SerializeField] protected Vector2 openPosition = Vector2.zero;
        [SerializeField] protected Vector2 hidePosition = Vector2.zero;
        [SerializeField] protected Image buttonImage = null;
		[SerializeField] protected bool startOpened;

		protected bool isOpened = false;

	    protected void Start()
	    {
		    // Must run before the first ShowPanel, which may move the panel to hidePosition.
		    if (!useOpenPositionField) openPosition = transform.GetComponent<RectTransform>().anchoredPosition;
		    ShowPanel(startOpened);
	    }

	    public virtual void ShowPanel(bool value)
        {
            transform.GetComponent<RectTransform>().anchoredPosition = value ? openPosition : hidePosition;
            if (buttonImage != null) buttonImage.rectTransform.localRotation = value ? Quaternion.identity : Quaternion.Euler(Vector3.forward * 180f);
            isOpened = value;
        }

        public virtual void TogglePanel()
        {
            ShowPanel(!isOpened);
        } 
    }
}
