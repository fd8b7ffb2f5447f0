/*
 * Shows a two-option popup. Option one is always a localized Cancel button. Option two shows
 * either plain text or a currency cost. With a cost, Populate loads the currency icon from an
 * already loaded asset bundle and shows the cost next to the player's current amount of that
 * currency. Both buttons play a dismiss sound, hide all popups and invoke their stored callback if
 * one is set.
 */
using UnityEngine;
using jalvabex.prirovex.monocle.server.Requests;
using System;
using TMPro;
using UnityEngine.UI;

using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.sharedcomponents.audiomanager;
using jalvabex.prirovex.monocle;
using AssetBundles;

namespace jalvabex.prirovex.sharedcomponents.popupmanager
{
	[Serializable]
	public class Panel2ChoiceInfo
	{
        public string titleText;
        public string descriptionText;
        public Action cancelButtonCallback;

        public string option2ButtonText;
        /// <summary>
        /// When non-null, option two is drawn as a cost with the player's balance, and
        /// option2ButtonText is ignored.
        /// </summary>
        public CostOptionInfo option2ButtonCost;
        public Action option2ButtonCallback;
    }

	public class Panel2ChoiceOrganizer : MonoBehaviour 
	{
        /// <summary>
        /// The parent view comes from the serialized reference rather than a lookup, so it must be
        /// assigned on the prefab.
        /// </summary>
        [SerializeField] private PopupManagerView parentView;
        [SerializeField] private TMP_Text titleLabel;
        [SerializeField] private TMP_Text descriptionLabel;

        [SerializeField] private Button option1Button;
        [SerializeField] private TMP_Text option1ButtonText;

        [SerializeField] private Button option2Button;
        [SerializeField] private TMP_Text option2ButtonText;
        [SerializeField] private GameObject costOptionParent;
        [SerializeField] private TMP_Text costOptionText;
        [SerializeField] private Image costOptionImage;
        [SerializeField] private GameObject currencyInventoryParent;
        [SerializeField] private TMP_Text currencyInventoryText;
        [SerializeField] private Image currencyInventoryImage;

        private Action cancelCallback;
        private Action option2Callback;

        void Update () {
		}

		public void Populate(Panel2ChoiceInfo data)
        {
            if (string.IsNullOrEmpty(data.titleText) == false)
			{
				titleLabel.text = data.titleText;
			}
			
			if (string.IsNullOrEmpty(data.descriptionText) == false)
			{
				descriptionLabel.text = data.descriptionText;
			}
			
            // Option one's label is always the localized cancel string, whatever the data holds.
            option1ButtonText.text = LocalizationManager.GetInstance().GetString("kLang_Button.Cancel");
            cancelCallback = data.cancelButtonCallback;
            
            if(data.option2ButtonCost != null)
            {
                costOptionParent.SetActive(true);
                option2ButtonText.gameObject.SetActive(false);
                
                Sprite sprite = null;
                // The icon file name and the bundle name both come from the player service, keyed
                // by the cost's currency.
                string filename = parentView.playerService.GetIconNameForInventoryItem(data.option2ButtonCost.currency);
                string assetBundleName = parentView.playerService.GetAssetBundleNameForInventoryItem(data.option2ButtonCost.currency);

                // With no icon file name, sprite stays null and both cost images are cleared.
                if (string.IsNullOrEmpty(filename) == false)
                {
                    string error;
                    LoadedAssetBundle bundle = AssetBundleManager.GetLoadedAssetBundle(assetBundleName, out error);

                    // The sprite is loaded only when the bundle is already loaded and no error was
                    // reported; otherwise the error is logged and the images get a null sprite.
                    if (bundle == null || bundle.m_AssetBundle == null || string.IsNullOrEmpty(error) == false)
                    {
                        Debug.LogError("BattleRewardsItemOrg:" + error);
                    }
                    else
                    {
                        sprite = bundle.m_AssetBundle.LoadAsset(filename, typeof(Sprite)) as Sprite;
                    }
                }

                // The cost text shows the required quantity, while currencyInventoryText further
                // down shows what the player owns.
                costOptionText.text = MonocleGameConstants.FormatLargeNumber(data.option2ButtonCost.quantity);
                costOptionImage.sprite = sprite;

                //Populate the bank information for the currency type of the cost option.
                currencyInventoryParent.SetActive(true);

                string key = data.option2ButtonCost.currency;
                int quantity = parentView.playerService.GetAmount(key);
                currencyInventoryText.text = MonocleGameConstants.FormatLargeNumber(quantity);
                // The same sprite is reused for the cost and for the balance, since both refer to
                // the same currency.
                currencyInventoryImage.sprite = sprite;
            }
            else
            {
                // Without a cost, both cost groups are hidden, and the option-two label is shown
                // only if text was supplied.
                costOptionParent.SetActive(false);
                currencyInventoryParent.SetActive(false);

                // When the text is empty, the label's active state is left as it was, so a label
                // hidden by an earlier cost population can stay hidden.
                if(string.IsNullOrEmpty(data.option2ButtonText) == false)
                {
                    option2ButtonText.gameObject.SetActive(true);
                    option2ButtonText.text = data.option2ButtonText;
                }
            }
            
            option2Callback = data.option2ButtonCallback;
		}
        
		public void OnOption1Button()
        {
			AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Dismiss);
			parentView.HideAllPopups();
			if(cancelCallback != null)
            {
                cancelCallback();
            }
        }

        public void OnOption2Button()
        {
			AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Dismiss);
			parentView.HideAllPopups();
			if(option2Callback != null)
            {
				option2Callback();
            }
        }

		/// <summary>
		/// Cancelling behaves the same as pressing option one, including the sound and
		/// cancelCallback.
		/// </summary>
		public void OnCancelOption()
		{
			OnOption1Button();
		}
    }
}
