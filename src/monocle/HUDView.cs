/*
 * Drives the player HUD. It shows or hides the HUD object, has the PlayerHudOrganizer fill it in,
 * and turns button presses into dispatches of the injected signals for back, home, quick purchase,
 * store, deep link, item details and settings. Several handlers first ask the FTUE manager whether
 * a mandatory flow phase is running and ignore the press if so. Show records the home-badge flag
 * so that later repopulation reuses it. ShowNavBackButton records the screen name that
 * FtueNeedsHighlightElement checks before offering the home button for highlighting.
 */
using System;
using jalvabex.prirovex.monocle;
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.sharedcomponents.audiomanager;
using jalvabex.prirovex.sharedcomponents.core;
using strange.extensions.mediation.impl;
using UnityEngine;

namespace jalvabex.prirovex.monocle
{
	public class HUDView : View
	{
		/// <summary>
		/// Show tolerates this being unassigned, but the other members that use it expect it to be
		/// set.
		/// </summary>
		public PlayerHudOrganizer playerHudOrg;

		/// <summary>
		/// Set only by ShowNavBackButton. While it is null, empty or "Invalid", the home button is
		/// not offered for an FTUE highlight.
		/// </summary>
		private string currentScreenName;
		/// <summary>
		/// Kept so that OnStoreClosed and OnDataReceived repopulate with the badge state from the
		/// last Show.
		/// </summary>
		private bool shouldBadgeHomeButton;

		[Inject]
		public MonocleAssetsManagementService		assetsMgtService { get; set; }
		[Inject]
		public PlayerRulesService					playerRulesService { get; set; }
		[Inject]
		public GameConfigurationService				gameConfigurationService { get; set; }
		[Inject]
		public PlayerService						playerService { get; set; }
		[Inject]
		public NavBackButtonTriggered<bool>			navBackButtonTriggered { get; set; }
		[Inject]
		public HomeButtonTriggeredSignal			homeButtonTriggered { get; set; }
		[Inject]
		public ShowPlayerDetailsPopupViewSignal<PlayerInfo> showPlayerDetailsPopupViewSignal { get; set; }
		[Inject]
		public FtueManagerService					ftueManagerService { get; set; }
		[Inject]
		public GameRulesService						gameRulesService { get; set; }
		[Inject]
		public ShowSettingsPopupViewSignal			showSettingsViewSignal { get; set; }
		[Inject]
		public ShowStorePanel<StoreViewParams>		showStoreSignal { get; set;}
		[Inject]
		public NavigateDeepLinkSignal<string, IViewParams>	navigateDeepLinkSignal { get; set; }
		[Inject]
		public ShowQuickPurchasePopupViewSignal<QuickPurchasePopupViewParams> showQuickPurchasePopupViewSignal { get; set; }
        [Inject]
        public ICSService csService { get; set; }

		[Inject]
		public ShowInventoryItemDetailsPopupViewSignal<ShowInventoryItemDetailsParams> showInventoryItemDetailsPopupViewSignal { get; set; }

		protected override void Awake()
		{
		}
			
		void Update () 
		{
		}

		public virtual void Init()
		{
		}

		public void Show(bool badgeHomeButton)
		{
			// The flag is stored before populating, so a later repopulation passes the same value
			// the organizer got here.
			shouldBadgeHomeButton = badgeHomeButton;

			gameObject.SetActive (true);

			if (playerHudOrg != null)
			{
				playerHudOrg.Populate (this, shouldBadgeHomeButton);
			}
		}

		public void Hide()
		{
			gameObject.SetActive (false);
		}

		public void ShowNavBackButton(bool show, string screenName)
		{
			currentScreenName = screenName;

			playerHudOrg.ShowNavButtonBack(show, screenName);
		}
		
		public void OnNavBackButton()
		{
			// During a mandatory FTUE phase the press is ignored, with no sound and no dispatch.
			if (ftueManagerService.IsInMandatoryFlowPhase())
			{
				return;
			}

			AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Dismiss);

			navBackButtonTriggered.Dispatch(true);
		}

		public void OnNavHomeButton()
		{
			// In a mandatory phase, home still works, but only when the FTUE is highlighting this
			// button. Any other highlighted element returns early.
			if (ftueManagerService.IsInMandatoryFlowPhase())
			{
				FtueSequenceStepHighlight.HighlightElements highlightedElement = ftueManagerService.GetHighlightedElement();

				if (highlightedElement != FtueSequenceStepHighlight.HighlightElements.Hud_HomeButton)
					return;
			}

			AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Dismiss);
			
			homeButtonTriggered.Dispatch();
		}
		
		public void OnGetMoreEnergy()
		{
			if (ftueManagerService.IsInMandatoryFlowPhase())
			{
				return;
			}

			AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Click);

			// The popup receives only a product ID, which game rules supplies, so energy and gold
			// differ only in the ID they send.
			QuickPurchasePopupViewParams quickPurchaseParams = new QuickPurchasePopupViewParams();
			quickPurchaseParams.productID = gameRulesService.GetEnergyRefreshStoreProductID();
			showQuickPurchasePopupViewSignal.Dispatch(quickPurchaseParams);
		}

		public void OnGetMoreGold()
		{
			if (ftueManagerService.IsInMandatoryFlowPhase())
			{
				return;
			}

			AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Click);

			QuickPurchasePopupViewParams quickPurchaseParams = new QuickPurchasePopupViewParams();
			quickPurchaseParams.productID = gameRulesService.GetGoldStoreProductID();
			showQuickPurchasePopupViewSignal.Dispatch(quickPurchaseParams);
		}

		public void OnGoldDetails()
		{
			// Gold and Gem use literal item IDs, while energy's ID comes from
			// MonocleGameConstants. These detail handlers skip both the FTUE check and the click
			// sound.
			showInventoryItemDetailsPopupViewSignal.Dispatch(new ShowInventoryItemDetailsParams() { itemId = "Gold" });
		}
		public void OnEnergyDetails()
		{
			showInventoryItemDetailsPopupViewSignal.Dispatch(new ShowInventoryItemDetailsParams() { itemId = MonocleGameConstants.GetBonusEnergyItemName() });
		}
		public void OnGemDetails()
		{
			showInventoryItemDetailsPopupViewSignal.Dispatch(new ShowInventoryItemDetailsParams() { itemId = "Gem" });
		}

		public void OnGetMoreGems()
		{
			if (ftueManagerService.IsInMandatoryFlowPhase())
			{
				return;
			}

			AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Click);

			// Unlike the energy and gold buttons, gems open the full store panel, with "gemStore"
			// as the last constructor argument.
			StoreViewParams storeViewParams = new StoreViewParams(false, null, "gemStore");
			showStoreSignal.Dispatch(storeViewParams);
		}

		public void OnNavStoreButton()
		{
			if (ftueManagerService.IsInMandatoryFlowPhase())
			{
				return;
			}

			AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Click);

			// The store button goes through deep-link navigation instead of the store-panel
			// signal.
			navigateDeepLinkSignal.Dispatch("events.DAILY", NoParams.NONE); 
			
		}

		public void OnStoreClosed()
		{
			// Activates the HUD again and repopulates it with the remembered badge flag.
			Show(shouldBadgeHomeButton);
		}
		
		public bool OnNavBackButtonTriggered()
		{		
			//passThrough the back button
			return false;
		}

		public void OnDataReceived()
		{
			// Repopulates only while the organizer is active and enabled. A hidden HUD picks up
			// the data at its next Show.
			if (playerHudOrg.isActiveAndEnabled)
			{
				playerHudOrg.Populate(this, shouldBadgeHomeButton);
			}
		}

		public void FtueNeedsHighlightElement(FtueSequenceStepHighlight highlight, Action<FtueSequenceStepHighlight> callback)
		{
			// While the HUD is inactive the callback is never invoked, so the requester gets no
			// answer.
			if (!gameObject.activeSelf) 
				return;
			
			RectTransform element = null;
			
			FtueSequenceStepHighlight.HighlightElements highlightElement = highlight.highlightElement;
			
			switch (highlightElement)
			{
				case FtueSequenceStepHighlight.HighlightElements.Hud_HomeButton:
				 	// The home button qualifies only if it is active and a real screen name was
				 	// recorded. Otherwise element stays null.
				 	if (playerHudOrg.homeBtn.activeSelf && !string.IsNullOrEmpty(currentScreenName) && !currentScreenName.Equals("Invalid"))
						element = playerHudOrg.homeBtn.GetComponent<RectTransform>();
					break;
				default:
					break;
			}
			
			// The callback runs only when an element was found, and it gets a circle mask. An
			// unhandled highlight element leaves the request unanswered.
			if (element != null)
			{
				highlight.element = element;
				highlight.maskStyle = FtueSequenceStepHighlight.MaskStyles.Circle;
				
				callback(highlight);
			}
		}
		
		public void OnSettingsButton()
		{
			AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Click);

			// Pressing settings clears its badge. This handler has no FTUE check.
			if(playerHudOrg != null && playerHudOrg.settingsBadge!=null)
			{
				playerHudOrg.settingsBadge.SetActive(false);
			}

            // The dispatch is skipped if the signal was not injected.
            if (showSettingsViewSignal != null)
			    showSettingsViewSignal.Dispatch();
		}



	}
}
