/*
 * Fills the player HUD strip from the parent HUDView's services: name, level, XP bar, gem and gold
 * currency groups, energy icon and bar, and the home button badge. Populate must run first to set
 * the parent, since other methods reach services through it, and Update does nothing until then.
 * GetEnergyString and GetExperienceValue cache the last values and rebuild their StringBuilder
 * only when a value changes. Update refreshes energy about once a second, while XP and the other
 * fields change only when Populate runs again.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using jalvabex.prirovex.sharedcomponents.audiomanager;
using AssetBundles;
using jalvabex.prirovex.monocle;
using jalvabex.prirovex.monocle.server.Requests;
using strange.extensions.signal.impl;

namespace jalvabex.prirovex.monocle
{
	public class PlayerHudOrganizer : MonoBehaviour
	{
		[SerializeField]
		private TMP_Text playerNameLabel;

		[SerializeField]
		private TMP_Text playerXPLabel;

		[SerializeField]
		private TMP_Text playerLevelLabel;

		[SerializeField]
		private Image playerXPFill;

		[SerializeField]
		private CurrencyGroupOrg playerGemsCurrencyGroup;

		[SerializeField]
		private CurrencyGroupOrg playerGoldCurrencyGroup;

        [SerializeField]
        private Image playerEnergyImage;

		[SerializeField]
		private TMP_Text playerEnergyValueLabel;

		[SerializeField]
		private Image playerEnergyFill;

		[SerializeField]
		private GameObject navButtonPanel;

		[SerializeField]
		private GameObject playerDetailsPanel;

		[SerializeField]
		private GameObject settingsBtn;

		public GameObject homeBtn;
		public GameObject settingsBadge;
		public ButtonBadgeOrg homeButtonBadge;

		/// <summary>
		/// Set by Populate and null until then; Update checks it before touching services.
		/// </summary>
		private HUDView parentHUDView;

		private StringBuilder playerEnergyValue = new StringBuilder(32);
		/// <summary>
		/// int.MinValue is a sentinel that a real amount is not expected to match, so the first
		/// call builds the string.
		/// </summary>
		private int currentEnergyAmount = int.MinValue;
		private int currentMaxEnergyAmount = int.MinValue;
		private StringBuilder playerExperienceValue = new StringBuilder(64);
		/// <summary>
		/// Seconds until the next energy refresh; 0 makes the next Update refresh at once.
		/// </summary>
		private float updateTimer = 0f;
		private int currentXPToDisplay = int.MinValue;
		private int currentXPToNextLevel = int.MinValue;

		public void Populate(HUDView parent, bool badgeHomeButton)
		{
			this.parentHUDView = parent;
			int playerLevel = this.parentHUDView.playerService.GetPlayerLevel();

			settingsBadge.SetActive(false);
			// These calls must run before the fill amounts below, because they store the current
			// and max values those fills divide.
			string playerEnergyValueToUse = GetEnergyString();
	
			string playerExperienceValueToUse = GetExperienceValue(playerLevel);

			this.playerNameLabel.text = this.parentHUDView.playerService.GetPlayerName();
			this.playerLevelLabel.text = playerLevel.ToString();

			// Below max level the fill is XP over XP needed for the next level, for example 250 of
			// 1000 gives 0.25. At max level the bar is full and the label reads MAX.
			if (playerLevel < this.parentHUDView.playerRulesService.GetMaxPlayerLevel())
			{
				this.playerXPFill.fillAmount = (float)currentXPToDisplay / (float)currentXPToNextLevel;
				this.playerXPLabel.text = playerExperienceValueToUse;
			}
			else
			{
				this.playerXPFill.fillAmount = 1.0f;
				this.playerXPLabel.text = "MAX";
			}
		
			if (playerGemsCurrencyGroup != null) {
				CurrencyGroupOrgParams playerGemsCurrencyGroupParams = new CurrencyGroupOrgParams();
				playerGemsCurrencyGroupParams.assetsMgtService = this.parentHUDView.assetsMgtService;
				playerGemsCurrencyGroupParams.playerService = this.parentHUDView.playerService;
				playerGemsCurrencyGroupParams.currencyId = "Gem";
				// The gem buy button follows the game configuration, while the gold buy button is
				// always shown.
				playerGemsCurrencyGroupParams.showBuyButton = this.parentHUDView.gameConfigurationService.IsGemsPurchaseEnabled();
				playerGemsCurrencyGroup.Populate(playerGemsCurrencyGroupParams);
			}

			if (playerGoldCurrencyGroup != null) {
				CurrencyGroupOrgParams playerGoldCurrencyGroupParams = new CurrencyGroupOrgParams();
				playerGoldCurrencyGroupParams.assetsMgtService = this.parentHUDView.assetsMgtService;
				playerGoldCurrencyGroupParams.playerService = this.parentHUDView.playerService;
				playerGoldCurrencyGroupParams.currencyId = "Gold";
				playerGoldCurrencyGroupParams.showBuyButton = true;
				
				playerGoldCurrencyGroup.Populate(playerGoldCurrencyGroupParams);
			}

			if (playerEnergyImage != null) {
				string energyIconName = this.parentHUDView.playerService.GetIconNameForInventoryItem ("Energy");
				if (!string.IsNullOrEmpty (energyIconName)) {
					string setLoadError = string.Empty;
					// The sprite comes from the already loaded "icons" bundle. On a load error or
					// a missing sprite the error is logged and the current sprite is kept.
					LoadedAssetBundle loadedAssetBundle = AssetBundleManager.GetLoadedAssetBundle ("icons", out setLoadError);
					if (!string.IsNullOrEmpty (setLoadError)) {
						Debug.LogError ("RecipeItemOrg:" + setLoadError);
					} else {
						// Load Sprite
						Sprite itemSprite = loadedAssetBundle.m_AssetBundle.LoadAsset (energyIconName, typeof(Sprite)) as Sprite;
						if (itemSprite != null) {
							playerEnergyImage.sprite = itemSprite;
						} else {
							Debug.LogError("RecipeItemOrg failed to find sprite:" + energyIconName);
						}
					}
				}
			}

			// For example, 7 of 10 energy gives a fill of 0.7 and the label "7/10".
			this.playerEnergyFill.fillAmount = (float)currentEnergyAmount / (float)currentMaxEnergyAmount;
			this.playerEnergyValueLabel.text = playerEnergyValueToUse;

			// Resetting to zero makes the next Update refresh energy right away.
			updateTimer = 0f;

			// The badge shows the player service value only when asked, and is cleared to 0
			// otherwise.
			if(badgeHomeButton) {
				homeButtonBadge.SetValue(this.parentHUDView.playerService.GetHomeButtonBadgeValue(), true);
			} else {
				homeButtonBadge.SetValue(0, true);
			}
		}

		private string GetEnergyString()
		{
			int playerLevelToUse = this.parentHUDView.playerService.GetEnergy();
			int maxLevelToUse = this.parentHUDView.playerService.GetMaxEnergy();
			
			// When both values are unchanged, the cached text is returned without formatting
			// again.
			if(playerLevelToUse == currentEnergyAmount && maxLevelToUse == currentMaxEnergyAmount) {
				return this.playerEnergyValue.ToString();
			}
			
			if(playerLevelToUse != currentEnergyAmount) {
				currentEnergyAmount = playerLevelToUse;
			}
			
			if(maxLevelToUse != currentMaxEnergyAmount) {
				currentMaxEnergyAmount = maxLevelToUse;
			}

			this.playerEnergyValue.Clear();
			this.playerEnergyValue.AppendFormat("{0}/{1}", this.currentEnergyAmount, this.currentMaxEnergyAmount);

			return this.playerEnergyValue.ToString();
		}

		private string GetExperienceValue(int playerLevel)
		{
			int xpToDisplay = this.parentHUDView.playerService.GetPlayerXP();
			// The XP target is the total needed for the next level; for example, level 4 asks for
			// level 5.
			int xpToNextLevel = this.parentHUDView.playerRulesService.GetNeededXPForLevel(playerLevel + 1);
			
			if(xpToDisplay == currentXPToDisplay && xpToNextLevel == currentXPToNextLevel) {
				return this.playerExperienceValue.ToString();
			}
			
			if(xpToDisplay != currentXPToDisplay) {
				currentXPToDisplay = xpToDisplay;
			}
			
			if(xpToNextLevel != currentXPToNextLevel) {
				currentXPToNextLevel = xpToNextLevel;
			}

			this.playerExperienceValue.Clear();
			// The text reads "current/target XP", with both numbers passed through
			// FormatLargeNumber.
			this.playerExperienceValue.AppendFormat("{0}/{1} XP", 
			                                        MonocleGameConstants.FormatLargeNumber(currentXPToDisplay), 
			                                        MonocleGameConstants.FormatLargeNumber(currentXPToNextLevel));

			return playerExperienceValue.ToString();
		}

		public void Update()
		{
			if(this.parentHUDView != null && this.parentHUDView.playerService != null) {
				// Counts down by frame time; at or below zero it refreshes energy and resets to 1
				// second.
				updateTimer -= Time.deltaTime;
				if(updateTimer <= 0f) {
					this.playerEnergyFill.fillAmount = (float)currentEnergyAmount / (float)currentMaxEnergyAmount;
					this.playerEnergyValueLabel.text = GetEnergyString();

					updateTimer = 1.0f;
				}
			}
		}

		public void OnPlayerInfoButton()
		{
			// During the mandatory tutorial flow the button does nothing, not even play the click
			// sound.
			if (parentHUDView.ftueManagerService.IsInMandatoryFlowPhase()){
				return;
			}

			AudioManager.GetInstance ().PlaySoundForUI (AudioManager.UISoundTypes.Nav_Click);
			PlayerInfo currentPlayerInfo = parentHUDView.playerService.GetPlayerInfo();
			parentHUDView.showPlayerDetailsPopupViewSignal.Dispatch(currentPlayerInfo);  	
		}

		/// <summary>
		/// True shows the nav/back panel and hides the player details panel, and false does the
		/// reverse. The settings badge is cleared, then shown again only when csService reports an
		/// unread response.
		/// </summary>
		public void ShowNavButtonBack(bool show, string screenName)
		{
			if (navButtonPanel != null) {
				navButtonPanel.SetActive (show);
			}

			if (playerDetailsPanel != null) {
				playerDetailsPanel.SetActive (!show);
			}

			if (settingsBtn != null) {
				settingsBadge.SetActive (false);
				if (this.parentHUDView.csService != null && this.parentHUDView.csService.HasUnreadResponse ()) {
					settingsBadge.SetActive (true);
				}
			}
		}

	}
}
