/*
 * Fills a generic message popup from a parameter object: a localized title, message and
 * call-to-action label, and a sprite loaded from an asset bundle. Populate finds the parent
 * PopupManagerView once and stores the parameters. The CTA and cancel handlers both hide every
 * popup and then invoke the matching optional callback.
 */
using UnityEngine;
using jalvabex.prirovex.sharedcomponents.core;
using TMPro;
using UnityEngine.UI;
using System;
using Facebook.Unity;
using System.Collections;
using jalvabex.prirovex.monocle;

namespace jalvabex.prirovex.sharedcomponents.popupmanager
{
    public class PanelSimpleMessageOrgParams : IViewOrganizerParameter
	{
        /// <summary>
        /// Service that Populate uses to load the image sprite.
        /// </summary>
        public MonocleAssetsManagementService assetsMgtService;
		public string titleLocKey;
        public string assetBundleKey;
		public string imageAssetKey;
		public string messageLocKey;
        public string deeplinkKey;
		public string ctaLocKey;
		public Action<string> OnCTA;
		public Action OnCancel;
        public bool showCancelButton = true;

	}
	public class PanelSimpleMessageOrg : MonoBehaviour, IViewOrganizer 
	{	
		[SerializeField] private TMP_Text title;
        [SerializeField] private Image image;
		[SerializeField] private TMP_Text message;
		[SerializeField] private TMP_Text ctaText;

        protected PanelSimpleMessageOrgParams orgParams;
		PopupManagerView parentPopupManagerView;
        private IEnumerator coroutine;

        
		public void Populate(IViewOrganizerParameter parameter) 
        {
			// The parent view is looked up only once, from the direct parent transform, and is
			// then reused by the CTA and cancel handlers.
			if(parentPopupManagerView == null)
			{
				parentPopupManagerView = transform.parent.GetComponent<PopupManagerView>();
			}
            // The direct cast throws InvalidCastException if any other IViewOrganizerParameter
            // type is passed.
            orgParams = (PanelSimpleMessageOrgParams)parameter;

			// Each element is overwritten only when both its serialized reference and its key are
			// set; otherwise the prefab's existing content stays.
			if(title != null && !string.IsNullOrEmpty(orgParams.titleLocKey))
			{
				title.text = LocalizationManager.GetInstance().GetString(orgParams.titleLocKey);
			}
            // The image needs both an asset key and a bundle key before a sprite is loaded.
            if(image != null && !string.IsNullOrEmpty(orgParams.imageAssetKey) && !string.IsNullOrEmpty(orgParams.assetBundleKey))
			{
                image.sprite = orgParams.assetsMgtService.GetAsset<Sprite>(orgParams.imageAssetKey, orgParams.assetBundleKey);
			}
			if(message != null && !string.IsNullOrEmpty(orgParams.messageLocKey))
			{
				message.text = LocalizationManager.GetInstance().GetString(orgParams.messageLocKey);
			}
			if(ctaText != null && !string.IsNullOrEmpty(orgParams.ctaLocKey))
			{
				ctaText.text = LocalizationManager.GetInstance().GetString(orgParams.ctaLocKey);
			}
		}

        public void OnCTA()
        {
            // Popups are hidden before the callback runs, so a popup that the callback opens is
            // not closed by this call.
            parentPopupManagerView.HideAllPopups();
            if(orgParams != null && orgParams.OnCTA != null)
            {
                // The CTA callback receives the deeplink key, which can be null if it was never
                // set.
                orgParams.OnCTA(orgParams.deeplinkKey);
            }
        }

        public void OnCancel()
        {
            parentPopupManagerView.HideAllPopups();
            if(orgParams != null && orgParams.OnCancel != null)
            {
                orgParams.OnCancel();
            }
        }
    }
}
