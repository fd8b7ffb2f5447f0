/*
 * Runs the game's main menu screen: it shows the menu, keeps badges, labels and login buttons in
 * line with player state, and sends button presses to other screens through signals. Show starts a
 * server poll. The poll reply updates inbox, guild and PvP reward data, force-ends any battle left
 * over from before, refreshes shipment stores when needed and then calls ShowMainMenu.
 * ShowMainMenu repopulates the view and deals with pending restarts, level-ups, FTUE triggers, the
 * post-tutorial bundle restart and notification registration. It also sets isInitialized, after
 * which Update polls again about every 60 seconds and refreshes the PvP prizes and special event
 * timers about once a second. Google Play and Facebook binding goes through bind and rebind
 * signals, whose callbacks handle conflicts and errors and restart the client when the account
 * changes.
 */
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.sharedcomponents.popupmanager;
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.sharedcomponents.audiomanager;
using jalvabex.prirovex.monocle.combat;
using UnityEngine;
using UnityEngine.UI;
using System;
using TMPro;
using strange.extensions.mediation.impl;
using System.Collections.Generic;

namespace jalvabex.prirovex.monocle
{
	public class MainMenuView : View, IGameComponent<NoParams>, HideableGameComponent
	{
		/// <summary>
		/// Badge counters on the main buttons. Show sets every one of them to zero, and
		/// UpdateBadges fills them from player and inbox data once a poll reply has been handled.
		/// </summary>
		[SerializeField]
		ButtonBadgeOrg collectionBadge;
		[SerializeField]
		ButtonBadgeOrg inboxBadge;
		[SerializeField]
		ButtonBadgeOrg eventsBadge;
		[SerializeField]
		ButtonBadgeOrg guildBadge;
		[SerializeField]
		ButtonBadgeOrg pvpBadge;
		[SerializeField]
		ButtonBadgeOrg storeBadge;

		/// <summary>
		/// pvpTxt and campaignStarCountLabel may be left unassigned in the scene;
		/// PopulateMainMenuView checks each one for null before writing to it.
		/// </summary>
		[SerializeField]
		TMP_Text pvpTxt;
		[SerializeField]
		TMP_Text pvpPrizesTimerTxt;
		[SerializeField]
		TMP_Text campaignStarCountLabel;

		/// <summary>
		/// Login buttons, hidden in OnStartDetected and later shown or hidden by
		/// ShowFacebookLoginButtons, ShowNativeLoginButtons and the login callbacks. Every path
		/// here sets the Game Center button inactive.
		/// </summary>
		[SerializeField]
		GameObject facebookButtonGO;
		[SerializeField]
		GameObject logInToGoogleButtonGO;
		[SerializeField]
		GameObject logInToGameCenterButtonGO;
		/// <summary>
		/// Button rects handed to the FTUE overlay by FtueNeedsHighlightElement.
		/// notificationsButtonRect is also toggled to show whether notifications can still be
		/// enabled.
		/// </summary>
		[SerializeField]
		RectTransform notificationsButtonRect;
		[SerializeField]
		RectTransform collectionButtonRect;
		[SerializeField]
		RectTransform eventsButtonRect;
		/// <summary>
		/// Active only while a special event is featured. Its sprites come from the event's asset
		/// bundle, and Update rewrites its timer text.
		/// </summary>
		[SerializeField]
		Button specialEventButton;
		[SerializeField]
		TMP_Text specialEventTimerTxt;
		[SerializeField]
		RectTransform guildButtonRect;
		[SerializeField]
		RectTransform inboxButtonRect;
		[SerializeField]
		RectTransform campaignButtonRect;
		[SerializeField]
		RectTransform pvpButtonRect;
		[SerializeField]
		RectTransform shipmentsButtonRect;
		[SerializeField]
		RectTransform storeButtonRect;

		/// <summary>
		/// Filled by ResetScoringTime and read right after it by DisplayRemainingScoringTime to
		/// build the prizes countdown.
		/// </summary>
		protected TimeSpan timeLeftTillPrizes;

		public MainMenuView() { }

		/// <summary>
		/// The properties below are set by property injection, so they are null inside the
		/// constructor and can be used only after injection has run.
		/// </summary>
		[Inject]
		public ShowChatViewSignal<ChatViewParams> showChatViewSignal { get; set; }
		[Inject]
		public ShowCampaignViewSignal<CampaignViewParams> showCampaignViewSignal { get; set; }
		[Inject]
		public ShowDebugCommandsViewSignal<NoParams> showDebugCommandsViewSignal { get; set; }
		[Inject]
		public RestartClientSignal restartClientSignal { get; set; }
		[Inject]
		public ShowStorePanel<StoreViewParams> showStoreSignal { get; set; }
		[Inject]
		public CardDefinitionService cardDefinitionService { get; set; }
		[Inject]
		public CardRulesService cardRulesService { get; set; }
		[ Inject]
		public PlayerService playerService { get; set; }
		[Inject]
		public GameRulesService gameRulesService { get; set; }
		[Inject]
		public EventDefinitionsService eventDefinitionsService { get; set; }
		[Inject]
		public ShowPopup1ChoiceSignal<Panel1ChoiceInfo> showPopup1Signal { get; set; }
		[Inject]
		public IServerService serverService { get; set; }
		[Inject]
		public IAnalyticsService analyticsService { get; set; }
		[Inject]
		public MonocleAssetsManagementService assetsMgtService { get; set; }
		[Inject]
		public ShowHidingPanelPopupSignal<bool> showHidingPanelPopupSignal { get; set; }
		[Inject]
		public TimeService timeService { get; set; }
		[Inject]
		public PvPRulesService pvpRulesService { get; set; }
		[Inject]
		public StoreDefinitionService storeDefinitionService { get; set; }
		[Inject]
		public GameConfigurationService gameConfigurationService { get; set; }
		[Inject]
		public NativePlatformAuthService nativePlatformAuthService { get; set; }
		[Inject]
		public PvPRulesService pvPRulesService { get; set; }
		[Inject]
		public FtueManagerService ftueManagerService { get; set; }
		[Inject]
		public CampaignsService campaignsService { get; set; }
		[Inject]
		public LevelUpPlayerSignal<Action> levelUpPlayerSignal { get; set; }
		[Inject]
		public ShowCollectionViewSignal<NoParams> showCollectionViewSignal { get; set; }
		[Inject]
		public ShowQuestsViewSignal<NoParams> showQuestsViewSignal { get; set; }
		[Inject]
		public ShowEventsViewSignal<EventsViewParams> showEventsViewSignal { get; set; }
		[Inject]
		public ShowGuildViewSignal<NoParams> showGuildViewSignal { get; set; }
		[Inject]
		public ShowPvPViewSignal<PvPViewParams> showPvPViewSignal { get; set; }
		[Inject]
		public ShowInboxViewSignal<NoParams> showInboxViewSignal { get ; set; }
		[Inject]
		public ShowHudNavBackButtonSignal<bool, string> showHudNavBackButtonSignal { get; set; }
		[Inject]
		public ShowShipmentsViewSignal<ShipmentsViewParams> showShipmentsViewSignal { get; set; }
		[Inject]
		public ShowDailyRewardsPopupViewSignal showDailyRewardsPopupViewSignal { get; set; }
		[Inject]
		public ShowTermsOfServicePopupViewSignal showTermsOfServicePopupViewSignal { get; set; }
		[Inject]
		public InboxService inboxService { get; set; }
		[Inject]
		public ShowServerSyncPopupSignal<bool> showServerSyncPopupSignal { get; set; }

		[Inject]
		public TakeCharacterHeadshotsSignal takeCharacterHeadshotsSignal { get; set; }
		[Inject]
		public EndPvPBattleSignal<EndPvPBattleParams> endPvPBattleSignal { get; set; }
		[Inject]
		public EndMissionSignal<EndMissionParams> endMissionSignal { get; set; }
		[Inject]
		public LogIntoFacebookSignal<LogIntoFacebookParams> logIntoFacebookSignal { get; set; }
		[Inject]
		public BindAccountSignal<BindAccountParams> bindAccountSignal { get; set; }
		[Inject]
		public RebindAccountSignal<RebindAccountParams> rebindAccountSignal { get; set; }
		[Inject]
		public GetAllShipmentsSignal<GetAllShipmentsParams> getAllShipmentsSignal { get; set; }
		[Inject]
		public ShowPopupAccountConflict<AccountConflictParams> showPopupAccountConflict { get; set; }
		/// <summary>
		/// Dispatched with a callback that receives the quests screen's current display mode;
		/// ShowMainMenu passes SendFtueTrigger as that callback.
		/// </summary>
		[Inject]
		public GetQuestsViewModeSignalSignal<Action<QuestsView.QuestDisplayMode>> getQuestsViewModeSignalSignal { get; set; }
		[Inject]
		public ShowNotificationsPopupSignal<Action> showNotificationsPopupSignal { get; set; }

		/// <summary>
		/// Debug text for the pending restart. ShowMainMenu appends it to the restart popup only
		/// when the debug panel is enabled, then empties it.
		/// </summary>
		private string clientRestartRequestedReason = String.Empty;

		public void OnSetupDetected()
		{
		}

		/// <summary>
		/// Clears missed guild admin badges and hides the login, special event and notification
		/// buttons, so none of them shows until PopulateMainMenuView or ShowMainMenu decides on
		/// each.
		/// </summary>
		public void OnStartDetected()
		{
			playerService.ClearMissedGuildAdminBadges();
			logInToGoogleButtonGO.SetActive(false);
			logInToGameCenterButtonGO.SetActive(false);
			facebookButtonGO.SetActive(false);
			specialEventButton.gameObject.SetActive(false);
			notificationsButtonRect.gameObject.SetActive(false);
		}

		/// <summary>
		/// Entry point each time the menu is displayed, including after the store closes. The
		/// badges are zeroed so stale counts are not shown while the poll reply is pending.
		/// </summary>
		public void Show(NoParams ignored)
		{
			gameObject.SetActive(true);
			AudioManager.GetInstance().StartUIMusic();
			// Badges
			collectionBadge.SetValue(0, true);
			inboxBadge.SetValue(0, true);
			eventsBadge.SetValue(0, true);
			guildBadge.SetValue(0, true);
			storeBadge.SetValue(0, true);
			pvpBadge.SetValue(0, true);
			// During the mandatory flow a covering panel is raised here. It is lowered by
			// FtueNeedsHighlightElement or by the level-up branch of ShowMainMenu.
			if (ftueManagerService.IsInMandatoryFlowPhase())
			{
				showHidingPanelPopupSignal.Dispatch(true);
			}

			// While a restart is pending the poll is skipped and ShowMainMenu runs at once, which
			// shows the restart popup.
			if (clientRestartRequested)
			{
				ShowMainMenu();
			}
			else
			{
				DoMainMenuPoll(true);
			}
		}

		/// <summary>
		/// Asks the server for main menu data. showSyncPopup is true for the first poll from Show,
		/// so a sync popup covers the menu until either callback hides it. Periodic polls from
		/// Update pass false and run in the background.
		/// </summary>
		public void DoMainMenuPoll(bool showSyncPopup)
		{
			if (showSyncPopup)
			{
				showServerSyncPopupSignal.Dispatch(true);
			}
			serverService.GetServerManager().PollForMainMenu(
				(MainMenuResponse response) =>
				{
					// The countdown is restarted only when a reply arrives. This is what lets
					// Update schedule the next poll.
					pollTimer = POLL_TIME;
					inboxService.UpdateInboxItems(response.getInboxItemsResponse);
					playerService.UpdateGuildInfo(response.getGuildResponse.guild);
					// The island PvP reward state may be missing from the reply, so it is applied
					// only when present.
					if (response.getIslandPvpRewardsStateResponse != null)
					{
						playerService.UpdatePlayerIslandPvpRewardStateInfo(response.getIslandPvpRewardsStateResponse.rewardState);
					}
					// Leads on to RefreshShipmentStores and then ShowMainMenu, but only after any
					// leftover battle has been closed with the server.
					CompleteAnyBattleInProgress(RefreshShipmentStores);
					UpdateBadges();

					if (showSyncPopup)
					{
						showServerSyncPopupSignal.Dispatch(false);
					}
				}, (string httpError, ErrorResponse errorResponse) =>
				{	
					// A failed poll also restarts the countdown, so periodic polling keeps going
					// after errors.
					pollTimer = POLL_TIME;
					if (showSyncPopup)
					{
						showServerSyncPopupSignal.Dispatch(false);
					}
				}
			);
		}

		/// <summary>
		/// Does nothing until ShowMainMenu has set isInitialized. After that it runs the background
		/// poll and the once-per-second timer labels.
		/// </summary>
		private void Update()
		{
			if(!isInitialized)
				return;
							
			//Main Menu Poll
			if (!ftueManagerService.IsInMandatoryFlowPhase() && pollTimer > 0)
			{
				// pollTimer is zero or below until the first reply and while a request is in
				// flight, because only the poll callbacks set it back to POLL_TIME. Counting is
				// skipped then, so polls never overlap.
				pollTimer -= Time.deltaTime;
				if (pollTimer <= 0)
				{	
					DoMainMenuPoll(false);
				}
			}
				
			//PVP Timer Update
			pvpDisplayUpdateTimer -= Time.deltaTime;
			// The timer starts at 0, so the first frame after initialisation refreshes the labels
			// at once; after that it runs roughly every PVP_DISPLAY_UPDATE_TIME seconds.
			if (pvpDisplayUpdateTimer <= 0)
			{
				DisplayRemainingScoringTime();
				pvpDisplayUpdateTimer = PVP_DISPLAY_UPDATE_TIME;
				
				//Special Event Timer
				if (eventDefinitionsService.IsAnySpecialEventFeatured())
				{
					EventDefinitionInfo current = eventDefinitionsService.GetFeaturedActiveSpecialEvent();
					// Before the event starts, the countdown runs to its start (preview time).
					// After it starts, the countdown runs to its end, and each case uses its own
					// localized template.
					if (eventDefinitionsService.HasEventStarted(current))
					{
						TimeSpan specialEventTimeLeft = eventDefinitionsService.GetEventTimeRemaining(current);
						// For example, 1 day 2 hours 5 minutes 9 seconds formats as "1d 2h 05m
						// 09s". Hours is between 0 and 23, so D1 still prints two digits when
						// needed.
						string s = String.Format("{0:D1}d {1:D1}h {2:D2}m {3:D2}s",
						                                specialEventTimeLeft.Days, specialEventTimeLeft.Hours, specialEventTimeLeft.Minutes,
						                                specialEventTimeLeft.Seconds);
						specialEventTimerTxt.text = LocalizationManager.GetInstance().GetString("kLang_Main.TimeLeft", s);
					}
					else
					{
						TimeSpan specialEventTimeLeft = eventDefinitionsService.GetEventPreviewTimeRemaining(current);
						string s = String.Format("{0:D1}d {1:D1}h {2:D2}m {3:D2}s",
						                         specialEventTimeLeft.Days, specialEventTimeLeft.Hours, specialEventTimeLeft.Minutes,
						                         specialEventTimeLeft.Seconds);
						specialEventTimerTxt.text = LocalizationManager.GetInstance().GetString("kLang_Main.PreviewTimeLeft", s);
					}
				}
			}
		}
		
		public void Hide()
		{
			gameObject.SetActive(false);
		}
		
		/// <summary>
		/// Closes a battle recorded from an earlier session before the menu is rebuilt. callback
		/// runs only after the matching end request replies, or at once when there is no recorded
		/// battle.
		/// </summary>
		private void CompleteAnyBattleInProgress(Action callback)
		{
			BattleInfo battleInfo = playerService.GetPlayerPreviousBattleInfo();
			if (battleInfo == null)
			{
				callback();
			}
			else if (battleInfo.pvpOpponent != null)
			{
				UnityEngine.Debug.Log("CompleteAnyBattleInProgress pvpOpponent:" + battleInfo.pvpOpponent.opponentID);
				// PvP leftovers are reported as a battle that was not won, with zero duration, an
				// empty action log and the recorded seed.
				EndPvPBattleParams p = new EndPvPBattleParams();
				p.combatSeed = battleInfo.seed;
				p.opponentID = battleInfo.pvpOpponent.opponentID;
				p.starsAwarded = -2;
				p.battleTimeSeconds = 0;
				p.combatResultsLogInfo = new CombatResultsLogInfo()
				{
					combatActionLogStartInfo = new CombatResultsLogStartInfo()
					{
						combatSeed = battleInfo.seed
					},
					combatResultsLogEndInfo = new CombatResultsLogEndInfo()
					{
						didPlayerWin = false
					},
					actionLog = new List<CombatResultsLogActionInfo>()
				};
				// The normal reply and the expired-battle reply both clear the stored battle info
				// before continuing, so the same battle is not ended again on the next poll.
				p.callback = (long attackingCardId, CompletePvpBattleResponse response) =>
				{
					playerService.ClearPlayerBattleInfo();
					callback();
				};
				p.battleExpiredCallback = () =>
				{
					playerService.ClearPlayerBattleInfo();
					callback();
				};
				endPvPBattleSignal.Dispatch(p);
			}
			else
			{
				UnityEngine.Debug.Log("CompleteAnyBattleInProgress missionID:" + battleInfo.missionID);
				// Any other leftover is closed as a forced mission end. Only a success callback is
				// set on this path.
				EndMissionParams p = new EndMissionParams();
				p.combatSeed = battleInfo.seed;
				p.missionID = battleInfo.missionID;
				p.starsAwarded = -2;
				p.battleTimeSeconds = 0;
				p.missionEndForced = true;
				p.combatResultsLogInfo = new CombatResultsLogInfo()
				{
					combatActionLogStartInfo = new CombatResultsLogStartInfo()
					{
						combatSeed = battleInfo.seed
					},
					combatResultsLogEndInfo = new CombatResultsLogEndInfo()
					{
						didPlayerWin = false
					},
					actionLog = new List<CombatResultsLogActionInfo>()
				};
				p.callback = (CompleteMissionResponse response) =>
				{
					playerService.ClearPlayerBattleInfo();
					callback();
				};
				endMissionSignal.Dispatch(p);
			}
		}
		
		/// <summary>
		/// Rebuilds the menu only while it is visible. If the player can level up, the level-up is
		/// dispatched with an empty follow-up, so this path does not resume anything.
		/// </summary>
		public void OnPlayerModelUpdated()
		{
			if (gameObject.activeSelf == true)
			{
				PopulateMainMenuView();
				if (playerService.CanPlayerLevelUp())
				{
					levelUpPlayerSignal.Dispatch(() =>
					{
						//We don't need to show a popup;
					});
				}
			}
		}
		
		/// <summary>
		/// Sets each badge from its source. Collection, events, guild and store come from the
		/// player service and the inbox count comes from the inbox service.
		/// </summary>
		private void UpdateBadges()
		{
			collectionBadge.SetValue(playerService.GetCollectionBadgeValue(), true);
			inboxBadge.SetValue(inboxService.GetNumValidInboxItems(), true);
			eventsBadge.SetValue(playerService.GetEventsBadgeValue(), true);
			guildBadge.SetValue(playerService.GetGuildBadgeValue(), true);
			storeBadge.SetValue(playerService.GetStoreBadgeValue(), true);
			// The PvP badge stays at zero below the required PvP level. For example, a level 8
			// player with a required level of 10 sees no arena badge.
			if (playerService.GetPlayerLevel() >= pvpRulesService.GetRequiredPlayerLevel())
			{
				pvpBadge.SetValue(playerService.GetArenaBadgeValue(), true);
			}
			else
			{
				pvpBadge.SetValue(0, true);
			}
		}
		
		/// <summary>
		/// Refreshes every piece of the menu that depends on player, event or PvP state. Both
		/// ShowMainMenu and OnPlayerModelUpdated call it.
		/// </summary>
		public void PopulateMainMenuView()
		{
			ShowFacebookLoginButtons();
			notificationsButtonRect.gameObject.SetActive(playerService.CanUserEnableNotifications());

			//Special Event Button
			if (eventDefinitionsService.IsAnySpecialEventFeatured())
			{
				specialEventButton.gameObject.SetActive(true);
				
				specialEventButton.image.sprite = assetsMgtService.GetAsset<Sprite>(
					eventDefinitionsService.GetFeaturedEventImage(),
					eventDefinitionsService.GetFeaturedEventImageBundle());
					
				// SpriteState is a struct, so the button's state is copied, changed and assigned
				// back; editing the copy alone would have no effect.
				SpriteState spriteState = new SpriteState();
				spriteState = specialEventButton.spriteState;
				spriteState.pressedSprite = assetsMgtService.GetAsset<Sprite>(
					eventDefinitionsService.GetFeaturedEventImagePressed(),
					eventDefinitionsService.GetFeaturedEventImageBundle());
				specialEventButton.spriteState = spriteState;
			}
			else
			{
				specialEventButton.gameObject.SetActive(false);
			}
			
			if (pvpTxt != null)
			{
				// The rank label is used only for ranks above zero; a rank of zero or less shows
				// the plain PvP label.
				int rank = (int) playerService.GetPlayerIslandPvPRank();
				if (rank > 0)
				{	
					List<string> param = new List<string>();
					// The N0 format adds group separators with no decimals, so rank 1234 shows as
					// "1,234" in cultures that group with commas.
					param.Add(playerService.GetPlayerIslandPvPRank().ToString("N0"));
					pvpTxt.text = LocalizationManager.GetInstance().GetString("kLang_Button.PvPWithRank", param);
				}
				else
				{
					pvpTxt.text = LocalizationManager.GetInstance().GetString("kLang_Button.PvP");
				}
			}
			
			DisplayRemainingScoringTime();

			UpdateBadges();

			if (campaignStarCountLabel != null)
			{
				// Shows completed stars over the total across campaigns, for example "12/45".
				campaignStarCountLabel.text = playerService.GetNumCompletedCampaignStars() + "/" + campaignsService.GetTotalNumberOfCampaignStars();
			}
		}

		public bool OnNavBackButtonTriggered()
		{
			return true;
		}

		/// <summary>
		/// Ignored during the mandatory flow. Otherwise it plays the forward sound and registers,
		/// which also hides the button.
		/// </summary>
		public void OnNotificationsButton()
		{
			if (ftueManagerService.IsInMandatoryFlowPhase())
			{
				return;
			}
			AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Forward);
			RegisterForNotifications();
		}
		
		#region Notification Permission

		/// <summary>
		/// Asks the player service to register for notifications and hides the button.
		/// </summary>
		public void RegisterForNotifications()
		{         
			playerService.RegisterForNotifications();
		    notificationsButtonRect.gameObject.SetActive(false);			
		}
		#endregion


		#region Navigation
		
		/// <summary>
		/// The same gate is used by the store, guild, PvP and campaign buttons. During the
		/// mandatory flow a press counts only when nothing is highlighted or when this button is
		/// the highlighted element, and that press is reported to the FTUE manager.
		/// </summary>
		public void OnShowCollectionButton()
		{
			if (ftueManagerService.IsInMandatoryFlowPhase())
			{
				FtueSequenceStepHighlight.HighlightElements highlightedElement = ftueManagerService.GetHighlightedElement();
				if (highlightedElement != FtueSequenceStepHighlight.HighlightElements.None && highlightedElement != FtueSequenceStepHighlight.HighlightElements.MainMenuView_CollectionButton)
				{
					return;
				}
				ftueManagerService.HandleHighlightedElementTriggered(FtueSequenceStepHighlight.HighlightElements.MainMenuView_CollectionButton);
			}
			AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Forward);
			showCollectionViewSignal.Dispatch(null);
		}
		
		/// <summary>
		/// Ignored during the mandatory flow; otherwise it opens the shipments view with a fixed
		/// store key.
		/// </summary>
		public void OnShowMainShipments()
		{
			if (ftueManagerService.IsInMandatoryFlowPhase())
			{
				return;
			}
			
			AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Forward);
			ShipmentsViewParams p = new ShipmentsViewParams("store:shipmentsMain", null);
			showShipmentsViewSignal.Dispatch(p);
		}
		
		/// <summary>
		/// The daily and special event buttons open the same events view; showDaily selects which
		/// section is shown.
		/// </summary>
		public void OnShowDailyEventsButton()
		{
			if (ftueManagerService.IsInMandatoryFlowPhase())
			{
				return;
			}
			AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Forward);
			EventsViewParams p = new EventsViewParams();
			p.showDaily = true;
			showEventsViewSignal.Dispatch(p);
		}

		public void OnSpecialEventButton()
		{
			if (ftueManagerService.IsInMandatoryFlowPhase())
			{
				return;
			}
			AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Forward);
			EventsViewParams p = new EventsViewParams();
			p.showDaily = false;
			showEventsViewSignal.Dispatch(p);
		}
		
		public void OnShowStoreButton()
		{
			if (ftueManagerService.IsInMandatoryFlowPhase())
			{
				FtueSequenceStepHighlight.HighlightElements highlightedElement = ftueManagerService.GetHighlightedElement();
				if (highlightedElement != FtueSequenceStepHighlight.HighlightElements.None && highlightedElement != FtueSequenceStepHighlight.HighlightElements.MainMenuView_StoreButton )
				{
					return;
				}
				ftueManagerService.HandleHighlightedElementTriggered(FtueSequenceStepHighlight.HighlightElements.MainMenuView_StoreButton);
			}
			AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Forward);
			// OnStoreClosed is passed as the close callback, so closing the store runs Show again,
			// with its full poll and rebuild.
			StoreViewParams p = new StoreViewParams(true, OnStoreClosed, String.Empty);
			showStoreSignal.Dispatch(p);
		}
		
		/// <summary>
		/// Re-shows the menu through Show, which also polls again unless a restart is pending.
		/// </summary>
		public void OnStoreClosed()
		{
			Show(null);
		}
		
		public void OnShowGuildButton()
		{
			if (ftueManagerService.IsInMandatoryFlowPhase())
			{
				FtueSequenceStepHighlight.HighlightElements highlightedElement = ftueManagerService.GetHighlightedElement();
				if (highlightedElement != FtueSequenceStepHighlight.HighlightElements.None && highlightedElement != FtueSequenceStepHighlight.HighlightElements.MainMenuView_GuildButton)
				{
					return;
				}
				ftueManagerService.HandleHighlightedElementTriggered(FtueSequenceStepHighlight.HighlightElements.MainMenuView_GuildButton);
			}
			AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Forward);
			showGuildViewSignal.Dispatch(null);
		}
		
		/// <summary>
		/// Opens the PvP view only when PvP is enabled and the player meets the required level.
		/// Otherwise it plays an error sound and shows a one-button popup that explains why.
		/// </summary>
		public void OnShowPvPButton()
		{
			if (ftueManagerService.IsInMandatoryFlowPhase())
			{
				FtueSequenceStepHighlight.HighlightElements highlightedElement = ftueManagerService.GetHighlightedElement();
				if (highlightedElement != FtueSequenceStepHighlight.HighlightElements.None && highlightedElement != FtueSequenceStepHighlight.HighlightElements.MainMenuView_PvPButton)
				{
					return;
				}
				// In the mandatory flow the press is recorded and the PvP requirement trigger is
				// sent, then the method returns without opening any PvP screen.
				ftueManagerService.HandleHighlightedElementTriggered(FtueSequenceStepHighlight.HighlightElements.MainMenuView_PvPButton);
				ftueManagerService.SendTriggerForFtue(FtueSequenceData.TriggerNames.PvPRequirementDialogShown);
				return;
			}
			Debug.Log("OnShowPvPButton:");
			if (gameRulesService.IsPvpEnabled())
			{
				int playerReqLvl = pvpRulesService.GetRequiredPlayerLevel();
				if (playerService.GetPlayerLevel() >= playerReqLvl)
				{
					AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Forward);
					PvPViewParams p = new PvPViewParams();
					p.use3DView = true;
					showPvPViewSignal.Dispatch(p);
				}
				else
				{
					AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Error);
					Panel1ChoiceInfo p = new Panel1ChoiceInfo();
					p.confirmButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Ok");
					p.titleText = LocalizationManager.GetInstance().GetString("kLang_Main.NotAtRequiredLeveLTitle");
 					// The body text gets the required level as its only parameter, for example
 					// "10".
 					p.descriptionText = LocalizationManager.GetInstance().GetString("kLang_Main.NotAtRequiredLeveLBody", new List<string> { playerReqLvl.ToString() });
					showPopup1Signal.Dispatch(p);
				}
			}
			else
			{
				AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Error);
				Panel1ChoiceInfo p = new Panel1ChoiceInfo();
				p.confirmButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Ok");
				p.titleText = LocalizationManager.GetInstance().GetString("kLang_PvP.DisabledTitle");
 				p.descriptionText = LocalizationManager.GetInstance().GetString("kLang_PvP.DisabledBody");
				showPopup1Signal.Dispatch(p);
			}
		}
		
		/// <summary>
		/// Fetches every shipment store when any of them needs refreshing and shows the menu in the
		/// success callback. Otherwise it shows the menu at once. No failure callback is set here.
		/// </summary>
		public void RefreshShipmentStores()
		{
			if (storeDefinitionService.AnyShipmentsNeedRefresh())
			{
				GetAllShipmentsParams p = new GetAllShipmentsParams();
				p.successCallback = ShowMainMenu;
				getAllShipmentsSignal.Dispatch(p);
				return;
			}
			ShowMainMenu();
		}

		/// <summary>
		/// Set by OnNewVersionDetected or by the post-tutorial bundle check. While it is set, Show
		/// skips the poll, and the next ShowMainMenu clears it and shows the restart popup.
		/// </summary>
		bool clientRestartRequested;
		/// <summary>
		/// Final step of the show sequence. It rebuilds the view and then handles, in order, a
		/// pending restart, a pending level-up, login buttons, FTUE triggers, the bundle check,
		/// daily rewards and notifications. It may run more than once per show, because the
		/// level-up signal gets it as a callback.
		/// </summary>
		public void ShowMainMenu()
		{
			// PopulateMainMenuView also updates the badges, so they are set twice here.
			UpdateBadges();
			PopulateMainMenuView();
			
			//Setting back Nav Button that was called from the Store (that's cheesy)
			showHudNavBackButtonSignal.Dispatch(false, "MainMenu");
			
			// The flag is cleared before the popup, so a later ShowMainMenu does not show the
			// popup again. Pressing OK restarts the client through OnRestartMessageComplete.
			if (clientRestartRequested)
			{
				clientRestartRequested = false;

				Panel1ChoiceInfo p = new Panel1ChoiceInfo();
				p.confirmButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Ok");
				p.titleText = LocalizationManager.GetInstance().GetString("kLang_Main.RestartTitle");
				p.descriptionText = LocalizationManager.GetInstance().GetString("kLang_Main.RestartBody");
				// The debug reason is appended only when the debug panel is enabled, and it is
				// emptied once used.
				if (this.gameConfigurationService.IsDebugPanelEnabled())
				{
					p.descriptionText = p.descriptionText + "\nDEBUG REASON:" + clientRestartRequestedReason;
					clientRestartRequestedReason = String.Empty;
				}
				p.callback = OnRestartMessageComplete;
				showPopup1Signal.Dispatch(p);
			}
			else if (playerService.CanPlayerLevelUp())
			{
				//This will update the pop up and we will resume this method;
				levelUpPlayerSignal.Dispatch(ShowMainMenu);
				
				// In the mandatory flow this pass stops here and lowers the covering panel,
				// leaving the rest to the re-entry. Outside it, the rest of the method also runs
				// now.
				if (ftueManagerService.IsInMandatoryFlowPhase())
				{
					showHidingPanelPopupSignal.Dispatch(false);
					return;
				}
			}
			ShowNativeLoginButtons();
			// The quests screen reports its display mode through the callback, and SendFtueTrigger
			// decides from that mode which triggers to send.
			getQuestsViewModeSignalSignal.Dispatch(SendFtueTrigger);
			if (!ftueManagerService.IsInAnyPhase())
			{
				// The key has three states: unset, "False" and "True". The first pass outside
				// every FTUE phase stores "True", including when the key was never set, for
				// example when this install never saw the tutorial. Inside FTUE, an unset key is
				// initialised to "False" instead. Only "False" asks for a restart, since only an
				// install that started in the tutorial loaded its bundles without the others.
				if (!AreBundlesUpdatedPostTutorial())
				{
					if (AreBundleUpdatedPostTutorialInitialized())
					{
						// The popup is not shown in this pass. It appears the next time
						// ShowMainMenu runs, for example from Show, which goes straight to
						// ShowMainMenu while the flag is set.
						clientRestartRequested = true;
					}
					SetBundlesUpdatedPostTutorial(true);
					clientRestartRequestedReason = "Need to load non FTUE asset bundles";
				}
				// The daily rewards popup is held back while a restart is pending, so it does not
				// compete with the restart popup.
				if (playerService.HasDailyRewardToClaim() && !clientRestartRequested)
				{
					showDailyRewardsPopupViewSignal.Dispatch();
				}
			}
			else if (!AreBundleUpdatedPostTutorialInitialized())
			{
				SetBundlesUpdatedPostTutorial(false);
			}

			// We don't want the notifications to ask for permission while in FTUE
		    if (!HasShownNotificationsUI())
		    {
		        if (!ftueManagerService.IsInAnyPhase())
		        {
		            if (playerService.CanUserEnableNotifications())
		            {
		                // Marking this true indicate that we have displayed the notifications UI
		                PlayerPrefs.SetInt(NOTIFICATIONS_PROMPT_SHOWN_KEY, 1);
		                RegisterForNotifications();
		            }
		            else
		            {
		                Debug.Log("[MainMenuView] Unable to do notifications - suppressing notification prompt");
		            }
		        }
		        else
		        {
		            Debug.Log("[MainMenuView] Player is in FTUE - suppressing notification prompt");
		        }
            }
		    else
		    {
		        Debug.Log("[MainMenuView] Notification prompt already shown - suppressing");
		    }
            // From here on Update runs its poll and timer logic.
            isInitialized = true;
		}

        // Check whether the notification prompt has been shown already
	    bool HasShownNotificationsUI()
	    {
	        return false; 
	    }

		/// <summary>
		/// The Google Play button shows when the account is not bound to Google Play or the native
		/// platform is not authenticated. The Game Center button is always hidden.
		/// </summary>
		private void ShowNativeLoginButtons()
		{
			bool showGPButton = !playerService.IsBoundToPlatform(AuthRequest.AuthType.GOOGLE_PLAY) || !nativePlatformAuthService.util.IsAuthenticated();
			logInToGoogleButtonGO.SetActive(showGPButton);
			logInToGameCenterButtonGO.SetActive(false);
		}

		/// <summary>
		/// The Facebook button shows only when Facebook login is enabled in configuration and the
		/// player is either not logged into Facebook or not bound to it.
		/// </summary>
		private void ShowFacebookLoginButtons()
		{
			bool shouldFbLogin = gameConfigurationService.IsFacebookLoginEnabled() && (!Facebook.Unity.FB.IsLoggedIn || !playerService.IsBoundToPlatform(AuthRequest.AuthType.FACEBOOK));
			facebookButtonGO.SetActive(shouldFbLogin);
		}

		/// <summary>
		/// Sends FTUE triggers based on player progress when the quests screen has no expanded
		/// quest. Otherwise it sends only the epic quests trigger.
		/// </summary>
		public void SendFtueTrigger(QuestsView.QuestDisplayMode questDisplayMode)
		{
			//This if makes sure we process the ftue trigger only when the player is not in quest screen selecting an expanded quest
			if (questDisplayMode == QuestsView.QuestDisplayMode.NoSelection)
			{
				// Each trigger checks the phase again before it is sent. If a trigger puts the
				// player into a phase, the later conditional triggers in this pass are skipped.
				if (!ftueManagerService.IsInAnyPhase() && playerService.CanCraftAnyEquipment())
				{
					ftueManagerService.SendTriggerForFtue(FtueSequenceData.TriggerNames.PlayerCanEquip);
				}

				if (!ftueManagerService.IsInAnyPhase() && playerService.CanUnlockAnyCard())
				{
					ftueManagerService.SendTriggerForFtue(FtueSequenceData.TriggerNames.PlayerCanUnlockCard);
				}
				
				// This check and the next two compare the player level against fixed thresholds;
				// for example, a level 13 player with no guild sends Level12AndNoGuild.
				if (!ftueManagerService.IsInAnyPhase() && playerService.GetPlayerLevel() >= 12 && !playerService.HasGuild())
				{	
					ftueManagerService.SendTriggerForFtue(FtueSequenceData.TriggerNames.Level12AndNoGuild);
				}
				
				if (!ftueManagerService.IsInAnyPhase() && playerService.GetPlayerLevel() >= 15)
				{
					ftueManagerService.SendTriggerForFtue(FtueSequenceData.TriggerNames.PlayerReachedLevel15);
				}
				
				if (!ftueManagerService.IsInAnyPhase() && playerService.GetPlayerLevel() >= 25 && eventDefinitionsService.IsAnySpecialEventFeatured())
				{
					ftueManagerService.SendTriggerForFtue(FtueSequenceData.TriggerNames.PlayerReachedLevel25AndSpecialEventActive);
				}
				
				if (!ftueManagerService.IsInAnyPhase() && playerService.GetQuestBadgeValue() > 0)
				{
					ftueManagerService.SendTriggerForFtue(FtueSequenceData.TriggerNames.PlayerCanClaimQuest);
				}
				// MainMenuEntered is sent on every no-selection pass, whatever the FTUE phase.
				ftueManagerService.SendTriggerForFtue(FtueSequenceData.TriggerNames.MainMenuEntered);
			}
			else
			{
				ftueManagerService.SendTriggerForFtue(FtueSequenceData.TriggerNames.EpicQuestsViewEntered);
			}
		}
		
		/// <summary>
		/// Ignored during the mandatory flow. Otherwise it only marks a restart, which the next
		/// ShowMainMenu turns into the restart popup.
		/// </summary>
		public void OnNewVersionDetected()
		{
			if (ftueManagerService.IsInMandatoryFlowPhase())
			{
				return;
			}
			clientRestartRequested = true;
			clientRestartRequestedReason = "New Conf Version";
		}
		
		/// <summary>
		/// Called when the restart popup is confirmed.
		/// </summary>
		public void OnRestartMessageComplete()
		{
			restartClientSignal.Dispatch();
		}
		
		/// <summary>
		/// bool.ToString writes "True" or "False", which match bool.TrueString and
		/// bool.FalseString, so the stored value compares exactly. A key that was never set reads
		/// as an empty string and counts as false here.
		/// </summary>
		private bool AreBundlesUpdatedPostTutorial()
		{
			return PlayerPrefs.GetString(BUNDLES_UPDATED_POST_FTUE_KEY).Equals(bool.TrueString);
		}
		
		private void SetBundlesUpdatedPostTutorial(bool value)
		{
			PlayerPrefs.SetString(BUNDLES_UPDATED_POST_FTUE_KEY, value.ToString());
		}

		/// <summary>
		/// Tells an unset key apart from one explicitly stored as "True" or "False". Any other
		/// stored text also counts as unset.
		/// </summary>
		private bool AreBundleUpdatedPostTutorialInitialized()
		{
			string updatedBundlesPostTutorialKey = PlayerPrefs.GetString(BUNDLES_UPDATED_POST_FTUE_KEY);
			return (updatedBundlesPostTutorialKey.Equals(bool.TrueString) || updatedBundlesPostTutorialKey.Equals(bool.FalseString)); 
		}
		
		#endregion navigation
		
		/// <summary>
		/// Maps the requested highlight element to one of this view's button rects and picks a
		/// circle or rectangle mask for it. When it finds a match, it fills in the element, hands
		/// the highlight back and lowers the covering panel.
		/// </summary>
		public void FtueNeedsHighlightElement(FtueSequenceStepHighlight highlight, Action<FtueSequenceStepHighlight> callback)
		{
			RectTransform highlightedRectTransform = null;
			switch (highlight.highlightElement)
			{
				case FtueSequenceStepHighlight.HighlightElements.MainMenuView_CollectionButton:
					highlightedRectTransform = collectionButtonRect;
					highlight.maskStyle = FtueSequenceStepHighlight.MaskStyles.Circle;
					break;
				case FtueSequenceStepHighlight.HighlightElements.MainMenuView_EventsButton:
					highlightedRectTransform = eventsButtonRect;
					highlight.maskStyle = FtueSequenceStepHighlight.MaskStyles.Rectangular;
					break;
				case FtueSequenceStepHighlight.HighlightElements.MainMenuView_GuildButton:
					highlightedRectTransform = guildButtonRect;
					highlight.maskStyle = FtueSequenceStepHighlight.MaskStyles.Circle;
					break;
				case FtueSequenceStepHighlight.HighlightElements.MainMenuView_InboxButton:
					highlightedRectTransform = inboxButtonRect;
					highlight.maskStyle = FtueSequenceStepHighlight.MaskStyles.Circle;
					break;
				case FtueSequenceStepHighlight.HighlightElements.MainMenuView_PvPButton:
					highlightedRectTransform = pvpButtonRect;
					highlight.maskStyle = FtueSequenceStepHighlight.MaskStyles.Rectangular;
					break;
				case FtueSequenceStepHighlight.HighlightElements.MainMenuView_ShipmentsButton:
					highlightedRectTransform = shipmentsButtonRect;
					highlight.maskStyle = FtueSequenceStepHighlight.MaskStyles.Circle;
					break;
				case FtueSequenceStepHighlight.HighlightElements.MainMenuView_StoreButton:
					highlightedRectTransform = storeButtonRect;
					highlight.maskStyle = FtueSequenceStepHighlight.MaskStyles.Circle;
					break;
				case FtueSequenceStepHighlight.HighlightElements.MainMenuView_CampaignButton:
					highlightedRectTransform = campaignButtonRect;
					highlight.maskStyle = FtueSequenceStepHighlight.MaskStyles.Rectangular;
					break;
				case FtueSequenceStepHighlight.HighlightElements.MainMenuView_SpecialEventButton:
					highlightedRectTransform = specialEventButton.transform as RectTransform;
					highlight.maskStyle = FtueSequenceStepHighlight.MaskStyles.Circle;
					break;
			}
			// An element that belongs to no case leaves the rect null. The callback is then never
			// called and the covering panel stays up.
			if (highlightedRectTransform != null)
			{
				highlight.element = highlightedRectTransform;
				callback(highlight);
				showHidingPanelPopupSignal.Dispatch(false);
			}
		}
		
		/// <summary>
		/// Ignored during the mandatory flow; otherwise it opens the inbox.
		/// </summary>
		public void OnShowInboxButton()
		{
			if (ftueManagerService.IsInMandatoryFlowPhase())
			{
				return;
			}
			AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Forward);
			showInboxViewSignal.Dispatch(NoParams.NONE);
		}

		/// <summary>
		/// Chat opens only outside the mandatory flow, when chat is enabled by game rules and the
		/// player can show any chat. Each failed check returns without any sound.
		/// </summary>
		public void OnShowChatButton()
		{
			if (ftueManagerService.IsInMandatoryFlowPhase())
			{
				return;
			}
			if (!gameRulesService.IsChatEnabled())
			{
				return;
			}
			if (!playerService.CanShowAnyChat())
			{
				return;
			}
			AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Click);
			ChatViewParams p = new ChatViewParams();
			showChatViewSignal.Dispatch(p);
		}
		
		/// <summary>
		/// HandleHighlightedElementTriggered runs here even outside the mandatory flow, unlike in
		/// the other gated buttons.
		/// </summary>
		public void OnShowCampaignButton()
		{
			if (ftueManagerService.IsInMandatoryFlowPhase())
			{
				FtueSequenceStepHighlight.HighlightElements highlightedElement = ftueManagerService.GetHighlightedElement();
				if (highlightedElement != FtueSequenceStepHighlight.HighlightElements.None && highlightedElement != FtueSequenceStepHighlight.HighlightElements.MainMenuView_CampaignButton)
				{
					return;
				}
			}
			ftueManagerService.HandleHighlightedElementTriggered(FtueSequenceStepHighlight.HighlightElements.MainMenuView_CampaignButton);
			AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Forward);
			
			showCampaignViewSignal.Dispatch(new CampaignViewParams());
		}
		
		/// <summary>
		/// Builds a time of day from the reset hour and asks the time service how long remains
		/// until it. The hour is not zero-padded: hour 20 gives "20:00:00" and hour 7 gives
		/// "7:00:00".
		/// </summary>
		protected void ResetScoringTime()
		{
			String timeLeft = pvpRulesService.GetPVPScoringResetHour() + ":00:00";
			timeLeftTillPrizes = timeService.GetTimeLeftTillNextReset(timeLeft);
			if (timeLeftTillPrizes <= TimeSpan.Zero)
			{
				pvpPrizesTimerTxt.text = String.Empty;
			}
		}
		
		/// <summary>
		/// When PvP is enabled and the label exists, the label shows the prizes caption followed by
		/// the recomputed countdown; when PvP is disabled it shows the disabled caption.
		/// </summary>
		protected void DisplayRemainingScoringTime()
		{
			if (gameRulesService.IsPvpEnabled())
			{
				if (pvpPrizesTimerTxt != null)
				{	
					ResetScoringTime();
					pvpPrizesTimerTxt.text = LocalizationManager.GetInstance().GetString("kLang_Button.Prizes") + ' ' + timeService.s.TimeSpanAsDisplayString(timeLeftTillPrizes, true);
				}
			}
			else
			{
				pvpPrizesTimerTxt.text =  LocalizationManager.GetInstance().GetString("kLang_Main.Disabled");
			}
		}

		/// <summary>
		/// Starts Google Play authentication behind the sync popup. A non-empty credential is saved
		/// and used to bind the account. An empty result, or an error popup after it is dismissed,
		/// hides the sync popup and removes the saved credential.
		/// </summary>
		public void OnLogInGPGSButton()
		{
			if (ftueManagerService.IsInMandatoryFlowPhase())
				return;
			AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Click);
			Debug.Log("OnLogInGPGSButton");
			showServerSyncPopupSignal.Dispatch(true);
			// This one follow-up serves both the success path and the error popup, so the clean-up
			// for a failed login lives in one place.
			Action<String> followUp = (String cred) =>
			{
				if (!String.IsNullOrEmpty(cred))
				{
					PlayerPrefs.SetString(NATIVE_AUTH_PREVIOUS_CREDENTIALS, cred);

					Debug.LogFormat("Authed with GPGS");
					logInToGoogleButtonGO.SetActive(false);

					BindAccountParams p = new BindAccountParams();
					p.authType = AuthRequest.AuthType.GOOGLE_PLAY;
					p.authCredentials = cred;
					p.expectedID = nativePlatformAuthService.util.GetNativePlayerID();
					p.successCallback = OnNativeBindSuccess;
					p.conflictCallback = OnAccountBindConflict;
					p.failedCallback = OnAccountBindFailed;
					bindAccountSignal.Dispatch(p);
				}
				else
				{
					showServerSyncPopupSignal.Dispatch(false);

					if(PlayerPrefs.HasKey(NATIVE_AUTH_PREVIOUS_CREDENTIALS))
					{
						PlayerPrefs.DeleteKey(NATIVE_AUTH_PREVIOUS_CREDENTIALS);
					}
				}
			};

			// The saved credential is removed before each attempt, so a value from an earlier
			// login does not survive a failed one.
			PlayerPrefs.DeleteKey(NATIVE_AUTH_PREVIOUS_CREDENTIALS);

			nativePlatformAuthService.Authenticate(
				(String cred) =>
			{
				followUp(cred);
			},
				(String err) =>
			{
				// On an authentication error the sync popup stays up until the player dismisses
				// this error popup, and followUp(null) then hides it.
				Debug.LogFormat("Native platform did not initalize; err:{0}", err);

				Panel1ChoiceInfo p = new Panel1ChoiceInfo();
				p.titleText = LocalizationManager.GetInstance().GetString("kLang_AuthErr.Title");
				p.descriptionText = LocalizationManager.GetInstance().GetString("kLang_AuthErr.GooglePlayGames");
				p.confirmButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Ok");
				p.callback = () =>
				{
					followUp(null);
				};
				showPopup1Signal.Dispatch(p);
			}, true);
		}
		
		/// <summary>
		/// Only plays a click sound outside the mandatory flow; no login is started here.
		/// </summary>
		public void OnLogInGameCenterButton()
		{
			if (ftueManagerService.IsInMandatoryFlowPhase())
			{
				return;
			}
			AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Click);
		}
		
		/// <summary>
		/// Marks the platform as bound and hides the sync popup that OnLogInGPGSButton opened.
		/// </summary>
		public void OnNativeBindSuccess(AuthRequest.AuthType type)
		{
			Debug.LogFormat("OnNativeBindSuccess {0}", type);
			playerService.SetIsBoundToPlatform(type, true);
			showServerSyncPopupSignal.Dispatch(false);
		}

		/// <summary>
		/// Starts Facebook login behind the sync popup. Each of the three callbacks below hides
		/// that popup, either directly or through the bind callbacks.
		/// </summary>
		public void OnFacebookButton()
		{
			if (ftueManagerService.IsInMandatoryFlowPhase())
			{
				return;
			}
			AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Click);
			showServerSyncPopupSignal.Dispatch(true);

			LogIntoFacebookParams p = new LogIntoFacebookParams();
			p.successCallback = OnFacebookLoginComplete;
			p.failedCallback = OnFacebookLoginFailed;
			p.cancelledCallback = OnFacebookLoginCancelled;
			logIntoFacebookSignal.Dispatch(p);
		}

		/// <summary>
		/// Hides the sync popup and shows a Facebook authentication error popup.
		/// </summary>
		public void OnFacebookLoginFailed()
		{
			Debug.Log("OnFacebookLoginFailed");
			showServerSyncPopupSignal.Dispatch(false);
			Panel1ChoiceInfo p = new Panel1ChoiceInfo();
			p.titleText = LocalizationManager.GetInstance().GetString("kLang_AuthErr.Title");
			p.descriptionText = LocalizationManager.GetInstance().GetString("kLang_AuthErr.Facebook");
			p.confirmButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Ok");
			showPopup1Signal.Dispatch(p);
		}

		public void OnFacebookLoginCancelled()
		{
			Debug.Log("OnFacebookLoginCancelled");
			showServerSyncPopupSignal.Dispatch(false);
		}
		
		/// <summary>
		/// Marks that Facebook login happened, hides the button and binds the account using the
		/// current Facebook access token and user id. Conflicts and failures use the same handlers
		/// as the Google Play bind.
		/// </summary>
		public void OnFacebookLoginComplete()
		{
			Debug.Log("OnFacebookLoginComplete");
			PlayerPrefs.SetInt(FACEBOOK_LOGIN_PREVIOUS_KEY, 1);
			facebookButtonGO.SetActive(false);

			BindAccountParams p = new BindAccountParams();
			p.authType = AuthRequest.AuthType.FACEBOOK;
			p.authCredentials = Facebook.Unity.AccessToken.CurrentAccessToken.TokenString;
			p.expectedID = Facebook.Unity.AccessToken.CurrentAccessToken.UserId;
			p.successCallback = OnFacebookBindSuccess;
			p.conflictCallback = OnAccountBindConflict;
			p.failedCallback = OnAccountBindFailed;
			bindAccountSignal.Dispatch(p);
		}

		/// <summary>
		/// Marks the platform as bound and hides the sync popup.
		/// </summary>
		public void OnFacebookBindSuccess(AuthRequest.AuthType type)
		{
			Debug.Log("Bound account with Facebook");
			playerService.SetIsBoundToPlatform(type, true);
			showServerSyncPopupSignal.Dispatch(false);
		}

		/// <summary>
		/// Called when the login is already linked to another account. The choice popup is shown
		/// only when that other account came back, with it as account1 and the current player as
		/// account2; otherwise only the sync popup is hidden.
		/// </summary>
		public void OnAccountBindConflict(AuthRequest.AuthType type, String reBindToken, PlayerInfo otherAccount)
		{
			Debug.Log("OnAccountBindConflict");
			showServerSyncPopupSignal.Dispatch(false);
			if (otherAccount != null)
			{
				AccountConflictParams p = new AccountConflictParams();
				p.authType = type;
				p.account1 = otherAccount;
				p.account2 = playerService.GetPlayerInfo();
				p.selectedCallback = OnAccountConflictResolved;
				p.cancelCallback = OnAccountConflictCancelled;
				p.reBindToken = reBindToken;
				showPopupAccountConflict.Dispatch(p);
			}
		}

		/// <summary>
		/// Re-evaluates the Facebook button, which OnFacebookLoginComplete had hidden, so the
		/// player can try again.
		/// </summary>
		public void OnAccountConflictCancelled()
		{
			ShowFacebookLoginButtons();
		}

		/// <summary>
		/// Rebinds the login from the dropped account to the kept one behind the sync popup,
		/// passing the server's rebind token through.
		/// </summary>
		public void OnAccountConflictResolved(AuthRequest.AuthType type, String reBindToken, PlayerInfo accountToBind, PlayerInfo accountToDrop)
		{
			showServerSyncPopupSignal.Dispatch(true);
			PlayerPrefs.SetInt(FACEBOOK_LOGIN_PREVIOUS_KEY, 1);
			Debug.Log("OnAccountConflictResolved:" + accountToBind.name);
			RebindAccountParams p = new RebindAccountParams();
			p.rebindToken = reBindToken;
			p.sourceAccountID = accountToDrop.id;
			p.targetAccountID = accountToBind.id;
			p.successCallback = OnAccountReBindSuccess;
			p.failedCallback = OnAccountBindFailed;
			p.triggeringType = type;
			rebindAccountSignal.Dispatch(p);
		}

		/// <summary>
		/// If the rebind switched accounts, analytics is stopped and the client restarts. Otherwise
		/// the platform is marked bound and both sets of login buttons are refreshed.
		/// </summary>
		public void OnAccountReBindSuccess(bool changedAccounts, AuthRequest.AuthType type)
		{
			showServerSyncPopupSignal.Dispatch(false);
			if (changedAccounts)
			{
				analyticsService.Stop();
				restartClientSignal.Dispatch();
			}
			else
			{
				playerService.SetIsBoundToPlatform(type, true);
				ShowNativeLoginButtons();
				ShowFacebookLoginButtons();
			}
		}

		/// <summary>
		/// Shared by bind and rebind. It hides the sync popup and shows the server's error message
		/// in a one-button popup.
		/// </summary>
		public void OnAccountBindFailed(ErrorResponse error)
		{
			showServerSyncPopupSignal.Dispatch(false);
			Panel1ChoiceInfo p = new Panel1ChoiceInfo();
			p.confirmButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Ok");
			p.titleText = LocalizationManager.GetInstance().GetString("kLang_Error.Error");
			p.descriptionText = error.message;
			showPopup1Signal.Dispatch(p);
		}

		/// <summary>
		/// Countdown in seconds for the PvP prizes and special event labels, which Update
		/// decrements by Time.deltaTime.
		/// </summary>
		private float pvpDisplayUpdateTimer;
		private const float PVP_DISPLAY_UPDATE_TIME = 1.0F;

		/// <summary>
		/// Countdown in seconds to the next background poll. Only the poll callbacks set it to
		/// POLL_TIME, and Update counts it down.
		/// </summary>
		private float pollTimer;
		private const float POLL_TIME = 60.0f;
		/// <summary>
		/// False until the first ShowMainMenu finishes; while it is false, Update does nothing.
		/// </summary>
		private bool isInitialized;

		/// <summary>
		/// PlayerPrefs key names. Changing one would leave the values already saved under the old
		/// name unread on existing installs.
		/// </summary>
		private const string NOTIFICATIONS_PROMPT_SHOWN_KEY = "NOTIFICATIONS_SHOWN_KEY";
		private const string BUNDLES_UPDATED_POST_FTUE_KEY = "UpdatedBundlesPostTutorial";
		private const string NATIVE_AUTH_PREVIOUS_CREDENTIALS = "NATIVE_AUTH_PREVIOUS_TOKEN";
		private const string FACEBOOK_LOGIN_PREVIOUS_KEY = "FACEBOOK_LOGIN_PREVIOUS_KEY";
	}
}
