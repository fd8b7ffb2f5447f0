/*
 * Drives the island PvP hub screen: it shows the player's name, level, rating, currencies and
 * trophy progress, and runs a queue of server calls whenever the view is shown. Show fills the
 * queue (registration, settling an unfinished battle, opponents, reward state, promotion check),
 * and Update runs one call at a time while a blocking sync popup is up. Each queued call must end
 * by calling OnServerCallSuccess, directly or through OnServerCallFailure, before Update starts
 * the next. Once the queue is empty, the popup is dismissed and the island panel is shown,
 * followed by an FTUE trigger. Update also estimates the collectable currency between syncs by
 * interpolating from the last server snapshot, and other handlers open popups, stores and detail
 * views through injected signals.
 */
using jalvabex.prirovex.monocle.server;
using UnityEngine;
using UnityEngine.UI;
using strange.extensions.mediation.impl;
using System.Collections.Generic;
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.sharedcomponents.popupmanager;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.sharedcomponents.audiomanager;
using TMPro;
using System;
using System.Collections.ObjectModel;
using jalvabex.prirovex.sharedcomponents;

namespace jalvabex.prirovex.monocle
{
	public class PvPView : View, IGameComponent<PvPViewParams>, HideableGameComponent
	{
		/// <summary>
		/// Collaborators injected by the framework; they are not set until injection has run, so
		/// none of the methods below can be used before that.
		/// </summary>
		[Inject] public MonocleAssetsManagementService assetsMgtService { get; set; } // Database and asset services
		[Inject] public PlayerService playerService { get; set; }
		[Inject] public SetRulesService setRulesService { get; set; }
		[Inject] public GameRulesService gameRulesService { get; set; }
		[Inject] public IServerService serverService { get; set; }
		[Inject] public CardRulesService cardRulesService { get; set; }
		[Inject] public EquipmentRulesService equipmentRulesService { get; set; }
		[Inject] public FtueManagerService ftueManagerService { get; set; }
		[Inject] public StoreDefinitionService storeDefinitionService { get; set; }

		[Inject] public ShowServerSyncPopupSignal<bool> showServerSyncPopupSignal { get; set; }
		[Inject] public CollectIslandRewardsSignal<CollectIslandRewardsParams> collectIslandRewardsSignal { get; set; }
		[Inject] public ShowSquadSelectionViewSignal<SquadSelectionViewParams> showPartySelectPopupViewSignal { get; set; }
		[Inject] public EndPvPBattleSignal<EndPvPBattleParams> endPvPBattleSignal { get; set; }
		[Inject] public HurryPvPTicketSignal<HurryPvPTicketParams> hurryPvPTicketSignal { get; set; }
		[Inject] public ResetPvPAttemptsSignal<ResetPvPAttemptsParams> resetPvPAttemptsSignal { get; set; }
		[Inject] public CardDefinitionService cardDefinitionService { get; set; }
		[Inject] public GameConfigurationService gameConfigurationService { get; set; }
		[Inject] public PvPRulesService pvpRulesService { get; set; }
		[Inject] public TimeService timeService { get; set; }
		[Inject] public ShowPopup1ChoiceSignal<Panel1ChoiceInfo> showPopup1Signal { get; set; }
		[Inject] public ShowPopup2ChoiceSignal<Panel2ChoiceInfo> showPopup2Signal { get; set; }
		[Inject] public ShowPopupFtueSignal<string> showPopupFtueSignal { get; set; }
		[Inject] public ShowShipmentsViewSignal<ShipmentsViewParams> showShipmentsViewSignal { get; set; }
		[Inject] public ShowStorePanel<StoreViewParams> showStoreSignal { get; set; }
		[Inject] public IslandPvPRulesService islandPvpRulesService { get; set; }
		[Inject] public HomeButtonTriggeredSignal homeButtonTriggered { get; set; }
		[Inject] public PlayerRulesService playerRulesService { get; set; }
		[Inject] public NavBackButtonTriggered<bool> navBackButtonTriggered { get; set; }
		[Inject] public ShowChatViewSignal<ChatViewParams> showChatViewSignal { get; set; }
		[Inject] public ShowPvP3DViewSignal<PvP3DViewParams> showPvP3DViewSignal { get; set; }
		[Inject] public HidePvP3DViewSignal hidePvP3DViewSignal { get; set; }
		[Inject] public ShowPvPViewPopupsSignal<PvPViewPopupsParams> showPvPViewPopupsSignal { get; set; }
		[Inject] public ShowBackgroundViewSignal<int> showBackgroundViewSignal {get;set;}
		[Inject] public ShowInventoryItemDetailsPopupViewSignal<ShowInventoryItemDetailsParams> showInventoryItemDetailsPopupViewSignal {get;set;}

		/// <summary>
		/// Panel that shows the island map and opponents; Update and Show check its active state to
		/// decide when to reveal it.
		/// </summary>
		[SerializeField] private PvPIslandOpponentsPanelOrg islandOpponentsPanelOrg;
		[SerializeField] private TMP_Text playerNameLabel;
		[SerializeField] private TMP_Text playerLevelLabel;
		[SerializeField] private TMP_Text playerRatingLabel;

		[SerializeField] private CurrencyGroupOrg gemsCurrencyGroup;
		[SerializeField] private CurrencyGroupOrg pvpCurrencyGroup;
		[SerializeField] private TMP_Text playerPvpTrophiesValueLabel;
		[SerializeField] private TMP_Text playerPvpTierLabel;
		[SerializeField] private Image playerPvpTrophiesFill;
		[SerializeField] private Button collectButton;
		public ButtonBadgeOrg homeButtonBadge;

		/// <summary>
		/// Server calls waiting to run, executed in FIFO order, one per Update once the previous
		/// call reports completion.
		/// </summary>
		Queue<Action> serverCallsQueue = new Queue<Action>();
		/// <summary>
		/// True from the moment Update starts a call until that call reaches OnServerCallSuccess;
		/// while set, Update starts no further call.
		/// </summary>
		bool serverCallInProgress = false;
		/// <summary>
		/// Tracks whether the sync popup is shown, so each show and hide signal is dispatched only
		/// once.
		/// </summary>
		private bool showingBlockingPopup = false;
		/// <summary>
		/// Seconds left before Update recomputes the collectable amount; it counts down by frame
		/// time.
		/// </summary>
		float updateTimer = 0;
		const float updateTime = 1;
		/// <summary>
		/// Set when the promotion popup is closed and consumed by the next SendFtueManagerTrigger,
		/// which then sends the promotion trigger instead of the other cases.
		/// </summary>
		bool promotionTriggered = false;

		/// <summary>
		/// Snapshot from the last reward-state response; CalculateCurrentCurrencyAmount
		/// interpolates from these values.
		/// </summary>
		int lastServerAmount;
		DateTime lastServerSyncTime;
		/// <summary>
		/// Null means the server gave no fill time, and the amount stays at lastServerAmount.
		/// </summary>
		DateTime? lastServerFullAtTime;

		private bool use3DView;

		/// <summary>
		/// Opponents grouped by territory name; it is rebuilt from scratch by each opponents or
		/// leaderboard response.
		/// </summary>
		public Dictionary<string, List<PvpLeaderboardEntryInfo>> playersPerTerritory = new Dictionary<string, List<PvpLeaderboardEntryInfo>>();
		public Color playerColor;

		PvpLeaderboardEntryInfo opponentPlayerInfo;

		PvPIslandHexMapOrgParams _pvpIslandHexMapOrgParams;

		public virtual void Init()
		{

		}

		/// <summary>
		/// Returns a single cached params object and overwrites all of its fields on every call, so
		/// earlier callers holding it see the new values. The tier is read first because the
		/// topology lookup needs both the tier version and that tier.
		/// </summary>
		public PvPIslandHexMapOrgParams GetAvailableSelectionParams()
		{
			if (_pvpIslandHexMapOrgParams == null)
			{
				_pvpIslandHexMapOrgParams = new PvPIslandHexMapOrgParams();
			}

			_pvpIslandHexMapOrgParams.playerService = playerService;
			_pvpIslandHexMapOrgParams.islandPvpRulesService = islandPvpRulesService;
			_pvpIslandHexMapOrgParams.cardDefinitionService = cardDefinitionService;
			_pvpIslandHexMapOrgParams.cardRulesService = cardRulesService;
			_pvpIslandHexMapOrgParams.equipmentRulesService = equipmentRulesService;
			_pvpIslandHexMapOrgParams.playerColor = playerColor;
			_pvpIslandHexMapOrgParams.isIslandEditorMode = false;
			_pvpIslandHexMapOrgParams.use3dView = use3DView;
			_pvpIslandHexMapOrgParams.islandTier = playerService.GetPlayerIslandPvPTier();
			_pvpIslandHexMapOrgParams.usedTopologyID = islandPvpRulesService.GetActiveIslandTopologyID(playerService.GetPlayerIslandPvPTierVersion(),_pvpIslandHexMapOrgParams.islandTier);

			return _pvpIslandHexMapOrgParams;
		}

		public void ShowIslandPanel()
		{
			// Passes this view so the panel can call back into it, for example through
			// GetAvailableSelectionParams.
			islandOpponentsPanelOrg.Show(this);
		}

		public void OnLeaderboardButton()
		{
			AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_OpenTab);
			PvPViewPopupsParams p = new PvPViewPopupsParams();
			p.parentPvPView = this;
			// false opens the popups without territory details.
			p.showTerritoryDetails = false;
			showPvPViewPopupsSignal.Dispatch(p);
		}

		public void OnChatButton()
		{
			// Chat opens only if the game rules enable it and the player service also allows it;
			// otherwise the button does nothing.
			if (!gameRulesService.IsChatEnabled())
				return;

			if (!playerService.CanShowAnyChat())
				return;
			
			ChatViewParams p = new ChatViewParams ();
			showChatViewSignal.Dispatch(p);
		}

		public void OnNavBackButton()
		{
			AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Dismiss);
			navBackButtonTriggered.Dispatch(true);
		}

		public void OnNavHomeButton()
		{
			AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Dismiss);
			homeButtonTriggered.Dispatch ();
		}

		public void OnNavStoreButton()
		{
			AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Forward);
			// When the store closes, OnStoreClosed re-shows this view, which reruns the full
			// server sync.
			StoreViewParams p = new StoreViewParams(true, OnStoreClosed, string.Empty);
			showStoreSignal.Dispatch(p);
		}

		public void OnNavGemStoreButton()
		{
			AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Click);
			GoToGemStore ();
		}

		public void GoToGemStore()
		{
			// Same store signal, but with the gem-store tab named, and also re-showing this view
			// on close.
			StoreViewParams p = new StoreViewParams(false, OnStoreClosed, "gemStore");
			showStoreSignal.Dispatch(p);
		}

		public void OnStoreClosed()
		{
			// Passing null keeps the current use3DView setting, because Show only copies it from
			// non-null params.
			Show (null);
		}


		public void OnRedeemButton()
		{
			AudioManager.GetInstance().PlaySoundForUI (AudioManager.UISoundTypes.Nav_Click);
			ShipmentsViewParams p = new ShipmentsViewParams("store:shipmentsPvP", OnShipmentsClosed);
			showShipmentsViewSignal.Dispatch(p);
		}

		public void OnShipmentsClosed()
		{
			// Only the background is restored after shipments close; the server queue is not
			// rerun.
			showBackgroundViewSignal.Dispatch(0);
		}

		/// <summary>
		/// Can be called on an already visible view (after the store, after a promotion, or on
		/// player-model updates), and each call restarts the server sync.
		/// </summary>
		public void Show(PvPViewParams viewParams)
		{
			// Fog is turned on here and turned off again in Hide.
			RenderSettings.fog = true;

			showBackgroundViewSignal.Dispatch(0);

			// Recorded before activation: true only when the view was hidden, which is the only
			// case in which the island panel is hidden and later re-revealed by Update along with
			// an FTUE trigger.
			bool resetFromScratch = !gameObject.activeSelf;
			gameObject.SetActive(true);
			if (viewParams != null) {
				use3DView = viewParams.use3DView;
			}


			// Drops any calls still pending from an earlier Show and clears the in-progress flag,
			// so the new queue starts at once on the next Update.
			serverCallsQueue.Clear ();
			serverCallInProgress = false;

			UpdatePlayerDetails ();

			if (resetFromScratch) {
				islandOpponentsPanelOrg.Hide ();
			}

			//register for pvp
			if(!playerService.IsPlayerRegisteredForIslandPvP())
			{
				// Queued only for unregistered players, and ahead of every other call.
				serverCallsQueue.Enqueue(RegisterForIslandPvP);
			}

			if(playerService.GetPlayerPreviousBattleInfo() != null)
			{
				// A stored previous battle is settled before opponents and rewards are fetched.
				serverCallsQueue.Enqueue(CompleteAnyBattleInProgress);
			}
			homeButtonBadge.SetValue(playerService.GetHomeButtonBadgeValue(), true);

			// These three calls run on every Show, after the optional ones, in this order.
			serverCallsQueue.Enqueue (GetIslandPvpOpponents);
			serverCallsQueue.Enqueue (GetIslandPvpRewardsState);
			serverCallsQueue.Enqueue (CheckForPromotion);

			AudioManager.GetInstance().StartUIMusic();
		}

		public void Update()
		{
			// When the timer is up, the collectable amount is recomputed. The timer is rearmed for
			// one second only when the panel's UpdateFillAmount returns true; otherwise the
			// recomputation happens again on the next frame.
			updateTimer -= Time.deltaTime;
			if (updateTimer <= 0)
			{
				int currentAmount = CalculateCurrentCurrencyAmount();
				// The collect button is enabled only while the estimated amount is above zero.
				collectButton.interactable = currentAmount > 0;

				if(islandOpponentsPanelOrg.UpdateFillAmount(currentAmount))
				{
					updateTimer = updateTime;
				}
			}

			// Runs the server queue: it starts a call when none is running, or finishes up when
			// the queue is empty.
			if (!serverCallInProgress) 
			{
				if (serverCallsQueue.Count > 0) {
					// The sync popup is raised once at the first call and stays up for the whole
					// run of the queue.
					if(!showingBlockingPopup)
					{
						showServerSyncPopupSignal.Dispatch(true);
						showingBlockingPopup = true;
					}

					// The flag is set before the call, because a call may complete synchronously
					// and clear it inside NextServerCall.
					serverCallInProgress = true;
					NextServerCall();

				} else {
					if(showingBlockingPopup)
					{
						showingBlockingPopup = false;
						showServerSyncPopupSignal.Dispatch(false);
					}
					// The panel is shown, and the FTUE trigger sent, only if the panel is not
					// already active. This normally happens after a Show that followed a hidden
					// state, because only then was the panel hidden.
					if(!islandOpponentsPanelOrg.gameObject.activeSelf)
					{
						ShowIslandPanel();

						SendFtueManagerTrigger();
					}
				}
			}
		}

		/// <summary>
		/// Sends exactly one FTUE trigger, chosen in this order of precedence: promotion just
		/// accepted, territory changed since the stored name, currency ready to collect, daily
		/// reward available, and otherwise the plain view-entered trigger.
		/// </summary>
		public void SendFtueManagerTrigger()
		{
			// A per-player PlayerPrefs key holding the territory name last seen.
			string pvpPrevTerritoryKey = MonocleGameConstants.GetPvPPrevTerritoryKey(playerService.GetPlayerID());
			if (promotionTriggered) 
			{
				ftueManagerService.SendTriggerForFtue (FtueSequenceData.TriggerNames.PvPViewEnteredPromotion);

				promotionTriggered = false;
				// After a promotion, the stored territory name is removed, so the next visit does
				// not compare it against the new tier's territory.
				PlayerPrefs.DeleteKey (pvpPrevTerritoryKey);
			}
			else 
			{
				int tier = playerService.GetPlayerIslandPvPTier ();
				string topologyID = islandPvpRulesService.GetActiveIslandTopologyID (playerService.GetPlayerIslandPvPTierVersion (), tier);
				IslandTerritoryDefinition territory = islandPvpRulesService.GetTerritory (topologyID,playerService.GetPlayerIslandPvPTerritoryName ());
				// The daily reward is looked up only when the player's territory resolves;
				// otherwise it stays null and that branch is skipped.
				LootTableInfo dailyReward = territory != null ? islandPvpRulesService.GetDailyRewardForDifficulty (tier, playerService.GetPlayerIslandPvPTierVersion (), topologyID, territory.difficulty) : null;

				//check if the player lost their territory
				if (territory != null && PlayerPrefs.HasKey (pvpPrevTerritoryKey)) 
				{
					string prevTerritoryName = PlayerPrefs.GetString (pvpPrevTerritoryKey);
					if (!prevTerritoryName.Equals (territory.territoryName)) 
					{
						ftueManagerService.SendTriggerForFtue (FtueSequenceData.TriggerNames.PvPViewEnteredPlayerLostPosition);
						// The stored name is updated to the current territory so the trigger fires
						// once per change, and the method returns without sending the other
						// triggers.
						PlayerPrefs.SetString (pvpPrevTerritoryKey, territory.territoryName);
						return;
					}
				}

				if (CalculateCurrentCurrencyAmount () > 0) 
				{
					ftueManagerService.SendTriggerForFtue (FtueSequenceData.TriggerNames.PvPViewEnteredCurrencyAvailableToCollect);
				} 
				else if (dailyReward != null && dailyReward.entries.Count > 0) 
				{
					ftueManagerService.SendTriggerForFtue (FtueSequenceData.TriggerNames.PvPViewEnteredDailyRewardsAvailable);
				} 
				else 
				{
					ftueManagerService.SendTriggerForFtue (FtueSequenceData.TriggerNames.PvPViewEntered);
				}
			}
		}

		public void Hide()
		{
			// Dismisses the sync popup if a queue was still running, so it does not stay on screen
			// after the view is gone. Any pending calls stay queued, but Update no longer runs
			// while the object is inactive.
			if(showingBlockingPopup)
			{
				showingBlockingPopup = false;
				showServerSyncPopupSignal.Dispatch(false);
			}
			gameObject.SetActive(false);

			// Also hides the 3D view and turns fog back off, undoing what Show set.
			hidePvP3DViewSignal.Dispatch();

			RenderSettings.fog = false;
		}

		public void UpdatePlayerDetails()
		{	
			playerNameLabel.text = GetPlayerName();
			playerLevelLabel.text = GetPlayerLevel();
			playerRatingLabel.text = GetPlayerRating();

			CurrencyGroupOrgParams pvpParams = new CurrencyGroupOrgParams();
			pvpParams.assetsMgtService = assetsMgtService;
			pvpParams.playerService = playerService;
			// The PvP currency group never offers a buy button; the gem group offers one only when
			// the configuration enables gem purchases.
			pvpParams.currencyId = "PvPPoint";
			pvpParams.showBuyButton = false;
			pvpCurrencyGroup.Populate(pvpParams);

			CurrencyGroupOrgParams gemParams = new CurrencyGroupOrgParams();
			gemParams.assetsMgtService = assetsMgtService;
			gemParams.playerService = playerService;
			gemParams.currencyId = "Gem";
			gemParams.showBuyButton = gameConfigurationService.IsGemsPurchaseEnabled();
			gemsCurrencyGroup.Populate(gemParams);

			playerPvpTierLabel.text = playerService.GetPlayerTierName();
			int trophies = playerService.GetPvPTrophies();
			int trophiesRequired = playerService.GetMaxPvPTrophies();
			playerPvpTrophiesValueLabel.text = MonocleGameConstants.FormatLargeNumber (trophies);
			// With a positive requirement, the label reads trophies over required and the bar
			// fills proportionally: for example, 150 of 600 gives "150/600" and a fill of 0.25.
			// With zero or less, only the count is shown and the bar is empty.
			if (trophiesRequired > 0) 
			{
				playerPvpTrophiesValueLabel.text += "/" + MonocleGameConstants.FormatLargeNumber (trophiesRequired);
				playerPvpTrophiesFill.fillAmount = (float)trophies / (float)trophiesRequired;
			} 
			else 
			{
				playerPvpTrophiesFill.fillAmount = 0;
			}
		}

		public string GetPlayerName()
		{
			return playerService.GetPlayerName();
		}

		public string GetPlayerLevel()
		{
			return playerService.GetPlayerLevel().ToString();
		}

		public string GetPlayerRating()
		{
			// The rating number is wrapped in a color rich-text tag after the localized label.
			return LocalizationManager.GetInstance().GetString("kLang_Stat.Rating")+" <color=#ffcc00>"+MonocleGameConstants.FormatLargeNumber (playerService.GetPvPRating())+"</color>";
		}

		/// <summary>
		/// Estimates the collectable amount without a server call by interpolating linearly from
		/// the last synced amount up to the rules maximum, across the window from the sync time to
		/// the server's fill time. For example, with 20 at sync, a maximum of 100 and full 100
		/// seconds later, 25 seconds on gives a fraction of 0.25, so 20 + 0.25 × 80 = 40.
		/// </summary>
		public int CalculateCurrentCurrencyAmount()
		{
			int currentAmount = lastServerAmount;
			if (lastServerFullAtTime != null) 
			{
				TimeSpan fullyChargedTimeSpan = lastServerFullAtTime.Value-lastServerSyncTime;
				TimeSpan amountChargedTimeSpan = timeService.s.time-lastServerSyncTime;

				float lerpAmount = (float)(amountChargedTimeSpan.TotalSeconds/fullyChargedTimeSpan.TotalSeconds);
				// Clamping holds the result at the maximum once the fill time has passed (150 of
				// 100 seconds gives a fraction of 1), and at the synced amount if the clock reads
				// earlier than the sync time.
				lerpAmount = Mathf.Clamp (lerpAmount, 0, 1);
				// The cast to int truncates, so partial units are not counted until they are
				// complete.
				currentAmount = (int)Mathf.Lerp(lastServerAmount, islandPvpRulesService.GetMaxCollectRewardCurrency(), lerpAmount);
			}

			return currentAmount;
		}

		public void OnCollectRewardsButton()
		{
			// Uses the same estimate as Update, so a press does nothing while the estimate is
			// zero.
			if (CalculateCurrentCurrencyAmount () > 0) 
			{
				// The button is disabled right away to block repeat presses. Update re-enables it
				// at its next recompute if the estimate is still positive.
				collectButton.interactable = false;
				CollectIslandRewardsParams p = new CollectIslandRewardsParams();
				p.callback = OnCollectRewardsSuccess;
				collectIslandRewardsSignal.Dispatch(p);
				AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Click);
				ftueManagerService.HandleHighlightedElementTriggered (FtueSequenceStepHighlight.HighlightElements.PvpView_CollectButton);
				ftueManagerService.SendTriggerForFtue (FtueSequenceData.TriggerNames.PvPViewCurrencyCollected);
			}
		}

		public void OnCollectRewardsSuccess()
		{
			// On success the island panel is refreshed by showing it again; the server queue is
			// not rerun.
			islandOpponentsPanelOrg.Show(this);
		}
		private void RegisterForIslandPvP()
		{
			serverService.GetServerManager().RegisterForIslandPvP((RegisterForPvpResponse response) => 
				{
					// The registration response sets the tier and shard first, and then the player
					// is marked registered. Both must be in place before the queue advances to the
					// opponent and reward calls.
					playerService.SetPlayerIslandPvPTierAndShard(response.initialIslandTierNumber.Value, response.shardID, response.initialIslandTierVersion);
					playerService.PlayerHasRegisteredForIslandPvP(response);
					OnServerCallSuccess();
				},
				delegate(string httpErr, ErrorResponse errorResponse) {
					OnServerCallFailure(errorResponse);
				});
		}

		private void CompleteAnyBattleInProgress()
		{
			// The battle info is read again here because it may have changed between queuing and
			// running.
			BattleInfo info = playerService.GetPlayerPreviousBattleInfo();

			if (info!=null && info.pvpOpponent != null) {
				Debug.Log("CompleteAnyBattleInProgress pvpOpponent:" + info.pvpOpponent.opponentID);

				EndPvPBattleParams p = new EndPvPBattleParams ();
				p.combatSeed = info.seed;
				p.opponentID = info.pvpOpponent.opponentID;
				// Both callbacks lead to OnPvPBattleLoseSuccess, which clears the stored battle
				// and advances the queue. The expired callback passes a rank of 0 and no response.
				p.starsAwarded = -2;
				p.callback = OnPvPBattleLoseSuccess;
				p.battleExpiredCallback = ()=> { OnPvPBattleLoseSuccess (0, null); };
				endPvPBattleSignal.Dispatch (p);
			}
			else
			{
				// With no stored battle or no PvP opponent, there is nothing to settle, so the
				// queue simply advances.
				OnServerCallSuccess();
			}
		}

		/// <summary>
		/// Dequeues and runs one call. Its return value is not used by Update, which checks the
		/// count itself.
		/// </summary>
		private bool NextServerCall()
		{
			if (serverCallsQueue.Count > 0) 
			{
				var call = serverCallsQueue.Dequeue ();
				call();
				return true;
			}

			return false;
		}

		/// <summary>
		/// The single completion point for queued calls; clearing the flag lets the next Update
		/// start the next call.
		/// </summary>
		public void OnServerCallSuccess()
		{
			serverCallInProgress = false;
		}

		public void OnServerCallFailure(ErrorResponse errorResponse)
		{
			// An invalidated shard leaves the in-progress flag set, so no further queued call
			// runs. The popup callback marks the player unregistered and navigates back, which
			// means registration is queued again on the next Show.
			if (errorResponse.err == "ERR_SHARD_INVALIDATED")
			{
				Panel1ChoiceInfo p = new Panel1ChoiceInfo ();
				p.titleText = LocalizationManager.GetInstance().GetString("kLang_PvP.ErrShardInvalidatedTitle");
				p.descriptionText = LocalizationManager.GetInstance().GetString("kLang_PvP.ErrShardInvalidatedMessage");
				p.confirmButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Ok");
				p.callback = (() => {
					playerService.SetPlayerUnregisteredForIslandPvP();
					navBackButtonTriggered.Dispatch(true);
				});
				showPopup1Signal.Dispatch(p);
			}
			else
			{
				// For any other error, the failure is logged and treated as completion, so the
				// rest of the queue still runs.
				Debug.LogError ("OnServerCallFailure " + errorResponse.message);
				OnServerCallSuccess ();
			}
		}

		private void OnPvPBattleLoseSuccess(long prevRank, CompletePvpBattleResponse response)
		{
			// Clearing the stored battle stops the next Show from queuing the settlement again.
			playerService.ClearPlayerBattleInfo();

			OnServerCallSuccess();
		}


		private void CheckForPromotion ()
		{
			int maxTrophies = playerService.GetMaxPvPTrophies();
			int trophies = playerService.GetPvPTrophies();
			// A promotion is requested only when a positive trophy target exists and has been
			// reached. Otherwise the call completes immediately.
			if(maxTrophies > 0 && trophies >= maxTrophies)
			{
				serverService.GetServerManager().PromoteIslandPvpPlayer((RegisterForPvpResponse registerResponse) => 
					{
						// Territory set names and the new tier and shard are applied before the
						// popup, so the popup text shows the new tier's name.
						setRulesService.UpdateSetNamesForTerritories(registerResponse.setsByTerritory);
						playerService.SetPlayerIslandPvPTierAndShard(registerResponse.initialIslandTierNumber.Value, registerResponse.shardID, registerResponse.initialIslandTierVersion);
						// Success
						Panel1ChoiceInfo info = new Panel1ChoiceInfo();
						info.confirmButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Ok");
						info.titleText = LocalizationManager.GetInstance().GetString("kLang_IslandPvP.PromotionTitle");
						info.descriptionText = LocalizationManager.GetInstance().GetString("kLang_IslandPvP.PromotionBody", new List<string>{playerService.GetPlayerTierName()});
						// The success path does not call OnServerCallSuccess, so the queue stays
						// paused until the player closes this popup. OnPromotePopupClosed then
						// calls Show, which clears the flag and restarts the queue.
						info.callback = OnPromotePopupClosed;
						showPopup1Signal.Dispatch (info);
					}, 
					delegate(string httpError, ErrorResponse errorResponse) {
						OnServerCallFailure(errorResponse);
					});		
			}
			else
			{
				OnServerCallSuccess();
			}
		}

		public void GetIslandPvpRewardsState()
		{
			serverService.GetServerManager().GetIslandPvpRewardsState((GetIslandPvpRewardsStateResponse response) => 
				{
					// Success
					playerService.UpdatePlayerIslandPvpRewardStateInfo(response.rewardState);
					List<InventoryInfo> inventoryInfo = new List<InventoryInfo>();
					InventoryInfo trophyInfo = new InventoryInfo();
					trophyInfo.itemName = "PvPTrophy";
					trophyInfo.itemQuantity = response.rewardState.numTrophies;
					inventoryInfo.Add(trophyInfo);
					playerService.SetInventoryItemValues(inventoryInfo);

					// Sets the snapshot that CalculateCurrentCurrencyAmount interpolates from, and
					// applies it to the panel at once.
					lastServerSyncTime = timeService.s.time;
					lastServerAmount = response.rewardState.availableToCollectAmount;
					lastServerFullAtTime = response.rewardState.fullAtTime;
					islandOpponentsPanelOrg.UpdateFillAmount(CalculateCurrentCurrencyAmount());
					// Rearms the timer so Update waits a full second before recomputing from the
					// new snapshot.
					updateTimer = updateTime;

					OnServerCallSuccess();
				}, 
				delegate(string httpError, ErrorResponse errorResponse) {
					OnServerCallFailure(errorResponse);
				});
		}

		public void GetIslandPvpOpponents()
		{
			serverService.GetServerManager().GetIslandPvpOpponents((GetPvpOpponentsResponse response) => 
				{
					// Success
					playersPerTerritory.Clear();

					for(int i=0; i<response.opponents.Count; ++i)
					{
						PvpLeaderboardEntryInfo entry = response.opponents[i];
						if(playersPerTerritory.ContainsKey(entry.islandPvpTerritoryName))
						{
							playersPerTerritory[entry.islandPvpTerritoryName].Add(entry);
						}
						else
						{
							List<PvpLeaderboardEntryInfo> entries = new List<PvpLeaderboardEntryInfo>();
							entries.Add(entry);
							playersPerTerritory.Add(entry.islandPvpTerritoryName, entries);
						}
					}

					// The player's own rank and territory come from the same response.
					playerService.UpdatePlayerIslandPvPLeaderboardRank (response.playerCurrentRank, response.playerCurrentIslandTerritoryName);

					OnServerCallSuccess();
				}, 
				delegate(string httpError, ErrorResponse errorResponse) {
					OnServerCallFailure(errorResponse);
				});
		}

		public void GetCurrentLeaderboardState()
		{
			serverService.GetServerManager().GetCurrentIslandPvpLeaderboardState((GetCurrentPvpLeaderboardStateResponse leaderResponse) => 
				{
					// Success
					playersPerTerritory.Clear();

					// Groups leaderboard entries like the opponents response does, except that
					// when a territory list already exists, the player's own entry is inserted at
					// the front.
					for(int i=0; i<leaderResponse.topLeaderboardEntries.Count; ++i)
					{
						PvpLeaderboardEntryInfo entry = leaderResponse.topLeaderboardEntries[i];
						if(playersPerTerritory.ContainsKey(entry.islandPvpTerritoryName))
						{
							if(entry.playerInfo.id.Equals(playerService.GetPlayerID()))
							{
								//put your player first in the list
								playersPerTerritory[entry.islandPvpTerritoryName].Insert(0, entry);
							}
							else
							{
								playersPerTerritory[entry.islandPvpTerritoryName].Add(entry);
							}
						}
						else
						{
							List<PvpLeaderboardEntryInfo> entries = new List<PvpLeaderboardEntryInfo>();
							entries.Add(entry);
							// The first entry for a territory starts its list, so an entry that
							// arrives first is first whether or not it is the player's.
							playersPerTerritory.Add(entry.islandPvpTerritoryName, entries);
						}
					}

					playerService.UpdatePlayerIslandPvPLeaderboardRank (leaderResponse.playerCurrentRank, leaderResponse.playerCurrentIslandTerritoryName);

					OnServerCallSuccess();
				}, 
				delegate(string httpError, ErrorResponse errorResponse) {
					OnServerCallFailure(errorResponse);
				});
		}

		private void OnPromotePopupClosed()
		{
			// The flag must be set before Show so that the FTUE trigger sent after the restarted
			// sync picks the promotion case.
			promotionTriggered = true;
			Show (null);
		}

		public bool OnNavBackButtonTriggered()
		{
			Hide ();
			// Always hides and always returns true.
			return true;
		}

		public void OnPlayerModelUpdated()
		{
			// Refreshes only while visible; a hidden view is refreshed by its next Show instead.
			if (gameObject.activeSelf)
			{
				Show (null);
			}
		}

		public void OnRushButton()
		{
			EvaluateRushOptions ();
		}

		public void OnRefreshButton()
		{
			EvaluatePvPAttemptPurchaseOptions();
		}

		public void FtueNeedsHighlightElement(FtueSequenceStepHighlight highlight, Action<FtueSequenceStepHighlight> callback)
		{
			RectTransform rect = null;
			FtueSequenceStepHighlight.HighlightElements element = highlight.highlightElement;
			// Only the collect button is resolved, with a rectangular mask. For any other element
			// the callback is never invoked.
			if (element == FtueSequenceStepHighlight.HighlightElements.PvpView_CollectButton) 
			{
				rect = collectButton.transform as RectTransform;
				highlight.maskStyle = FtueSequenceStepHighlight.MaskStyles.Rectangular;
			}

			if (rect != null) 
			{
				highlight.element = rect;
				callback(highlight);
			}
		}

		protected void EvaluatePvPAttemptPurchaseOptions()
		{
			// Acts only once the daily attempt limit is reached; below it, the refresh button does
			// nothing.
			if (playerService.HasReachedDailyPvPAttemptLimit ()) 
			{
				AudioManager.GetInstance ().PlaySoundForUI (AudioManager.UISoundTypes.Nav_Error);
				// The reset price depends on how many resets were already bought today.
				int purchaseCount = playerService.GetPvPDailyResetAmountPurchasedToday ();
				ReadOnlyCollection<CostOptionInfo> costOptions = pvpRulesService.GetResetCost(purchaseCount);
				bool canAfford = true;
				string inventoryDebugString = string.Empty;
				int gemCost = 0;
				// The player can afford the reset only if they hold every cost option. gemCost
				// takes the quantity of the last "Gem" option and stays 0 if there is none.
				for (int i=0; i < costOptions.Count; i++) 
				{
					if (i > 0) 
					{
						inventoryDebugString += "\n";
					}
					inventoryDebugString += (costOptions [i].currency + ":" + costOptions [i].quantity);
					if (!playerService.HasInventoryItem (costOptions [i].quantity, costOptions [i].currency)) 
					{
						canAfford = false;
					}

					if (costOptions [i].currency.Equals ("Gem")) 
					{
						gemCost = costOptions [i].quantity;
					}
				}

				// If unaffordable, the second button leads to the gem store; if affordable, it
				// confirms the purchase and shows the first cost option as its price.
				if(!canAfford)
				{
					Panel2ChoiceInfo panel = new Panel2ChoiceInfo();
					panel.titleText = LocalizationManager.GetInstance().GetString("kLang_PvP.RunOutOfPvPAttemptTicketsTitle");
					List<string> parameters = new List<string>();
					parameters.Add(gemCost.ToString());
					parameters.Add(pvpRulesService.GetMaxDailyPvPAttempts().ToString());
					// The text gets the gem cost and the maximum daily attempts as its two
					// parameters.
					panel.descriptionText = LocalizationManager.GetInstance().GetString("kLang_PvP.RunOutOfPvPAttemptTickets", parameters);

					panel.option2ButtonCallback = GoToGemStore;
					panel.option2ButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Store");

					showPopup2Signal.Dispatch(panel);
				}
				else
				{
					Panel2ChoiceInfo panel = new Panel2ChoiceInfo();
					panel.titleText = LocalizationManager.GetInstance().GetString("kLang_PvP.RunOutOfPvPAttemptTicketsTitle");
					List<string> parameters = new List<string>();
					parameters.Add(gemCost.ToString());
					parameters.Add(pvpRulesService.GetMaxDailyPvPAttempts().ToString());
					panel.descriptionText = LocalizationManager.GetInstance().GetString("kLang_PvP.RunOutOfPvPAttemptTickets", parameters);

					panel.option2ButtonCallback = OnBuyResetConfirm;
					panel.option2ButtonCost = costOptions [0];

					showPopup2Signal.Dispatch(panel);
				}
			}
		}

		protected void EvaluateRushOptions()
		{
			// The rush offer applies only while under the daily limit with no attempt available;
			// at the limit, EvaluatePvPAttemptPurchaseOptions handles it instead.
			if (!playerService.HasReachedDailyPvPAttemptLimit() && !playerService.HasAvailablePvPAttempt ()) 
			{
				AudioManager.GetInstance ().PlaySoundForUI (AudioManager.UISoundTypes.Nav_Error);
				// The hurry price depends on how many hurries were already bought today.
				int purchaseCount = playerService.GetPvPHurryAmountPurchasedToday ();
				ReadOnlyCollection<CostOptionInfo> costOptions = pvpRulesService.GetHurryRegenCost(purchaseCount);
				bool canAfford = true;
				string inventoryDebugString = string.Empty;
				int gemCost = 0;
				// Uses the same affordability rule and gem-cost selection as the reset path.
				for (int i=0; i < costOptions.Count; i++) 
				{
					if (i > 0) 
					{
						inventoryDebugString += "\n";
					}
					inventoryDebugString += (costOptions [i].currency + ":" + costOptions [i].quantity);
					if (!playerService.HasInventoryItem (costOptions [i].quantity, costOptions [i].currency)) 
					{
						canAfford = false;
					}

					if (costOptions [i].currency.Equals ("Gem")) 
					{
						gemCost = costOptions [i].quantity;
					}
				}

				if(!canAfford)
				{
					Panel2ChoiceInfo panel = new Panel2ChoiceInfo();
					panel.titleText = LocalizationManager.GetInstance().GetString("kLang_PvP.RunOutOfPvPAttemptTicketsTitle");
					List<string> parameters = new List<string>();
					parameters.Add(gemCost.ToString());
					parameters.Add(pvpRulesService.GetMaxDailyPvPAttempts().ToString());
					panel.descriptionText = LocalizationManager.GetInstance().GetString("kLang_PvP.WaitForPvPAttemptTicket", parameters);

					panel.option2ButtonCallback = GoToGemStore;
					panel.option2ButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Store");

					showPopup2Signal.Dispatch(panel);
				}
				else
				{
					Panel2ChoiceInfo panel = new Panel2ChoiceInfo();
					panel.titleText = LocalizationManager.GetInstance().GetString("kLang_PvP.RunOutOfPvPAttemptTicketsTitle");
					// In the affordable case, the wait text is requested without parameters,
					// unlike the unaffordable case above.
					panel.descriptionText = LocalizationManager.GetInstance().GetString("kLang_PvP.WaitForPvPAttemptTicket");

					panel.option2ButtonCallback = OnBuyHurryConfirm;
					panel.option2ButtonCost = costOptions [0];

					showPopup2Signal.Dispatch(panel);
				}
			}
		}

		public void OnBuyResetConfirm()
		{
			ResetPvPAttemptsParams p = new ResetPvPAttemptsParams ();
			// The dispatched params carry no data or callback, so the view is not notified of the
			// result here.
			resetPvPAttemptsSignal.Dispatch (p);
		}

		public void OnBuyHurryConfirm()
		{
			HurryPvPTicketParams p = new HurryPvPTicketParams ();
			hurryPvPTicketSignal.Dispatch (p);
		}
		
		public void OnTrophyDetails()
		{
			// Each details button opens the shared item-details popup for its fixed item id.
			showInventoryItemDetailsPopupViewSignal.Dispatch(new ShowInventoryItemDetailsParams(){itemId="PvPTrophy"});	
		}
		
		public void OnPvPCurrencyDetails()
		{
			showInventoryItemDetailsPopupViewSignal.Dispatch(new ShowInventoryItemDetailsParams(){itemId="PvPPoint"});	
		}
		
		public void OnGemDetails()
		{
			showInventoryItemDetailsPopupViewSignal.Dispatch(new ShowInventoryItemDetailsParams(){itemId="Gem"});	
		}
	}
}
