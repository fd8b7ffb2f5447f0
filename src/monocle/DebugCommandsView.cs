/*
 * Runs an in-game debug screen whose buttons ask the server manager to grant currency, cards,
 * missions, quest states, guild members or account unlinks, then refresh the local player model
 * from the reply. Init fills the item and equipment dropdowns and their lookup maps, and Show
 * resets the screen to the main panel; the add-item buttons depend on those maps, so Init must run
 * before them. Most handlers show the server-sync popup before a request and hide it in both the
 * success and error callbacks. After a change they dispatch PlayerModelUpdatedSignal so other
 * views redraw. Sub-panels are switched by activating one panel and hiding the rest.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using strange.extensions.mediation.impl;
using jalvabex.prirovex.monocle;
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.sharedcomponents.popupmanager;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.monocle.server;
using jalvabex.prirovex.monocle.inputoverlay;

namespace jalvabex.prirovex.monocle
{
public class DebugCommandsView : View, IGameComponent<NoParams>, HideableGameComponent
{

	#region Services
	/// <summary>
	/// These properties are filled by StrangeIoC property injection rather than by a constructor,
	/// which is why Update checks serverService for null before using it.
	/// </summary>
	[Inject]
	public PlayerService playerService { get; set; }

	[Inject]
	public TelemetryService telemetryService { get; set; }

	[Inject]
	public NotificationsService notificationsService { get; set; }

	[Inject]
	public NewConfVersionAvailableSignal newVersionSignal { get; set; }

	[Inject]
	public IServerService serverService { get; set; }

	[Inject]
	public ILocalConfigService localConfService { get; set; }

	[Inject]
	public IAnalyticsService analyticsService { get; set; }

	[Inject]
	public ShowPopup1ChoiceSignal<Panel1ChoiceInfo> showPopup1Signal { get; set; }

	[Inject]
	public ShowPopup2ChoiceSignal<Panel2ChoiceInfo> showPopup2Signal { get; set; }

	[Inject]
	public ShowMainMenuViewSignal<NoParams> showMainMenuViewSignal { get; set; }

	[Inject]
	public FtueRulesService ftueRulesService { get; set; }

	[Inject]
	public FtueManagerService ftueManagerService { get; set; }

	[Inject]
	public TakeCharacterHeadshotsSignal takeCharacterHeadshotsSignal { get; set; }

	[Inject]
	public ShowBattleStageViewSignal<BattleStageViewParams> showBattleStageViewSignal { get; set; }

	[Inject]
	public PlayerModelUpdatedSignal playerModelUpdatedSignal { get; set; }

	[Inject]
	public ShowServerSyncPopupSignal<bool> showServerSyncPopupSignal { get; set; }

	[Inject]
	public ShowCampaignMissionSelectViewSignal<CampaignMissionSelectViewParams> showCampaignMissionSelectViewSignal { get; set; }

	[Inject]
	public ShowHudNavBackButtonSignal<bool, string> showHudNavBackButtonSignal { get; set; }

	[Inject]
	public ShowRewardRoomViewSignal<RewardRoomViewParams> showRewardRoomViewSignal { get; set; }

	[Inject]
	public PurchaseItemWithGameCurrencySignal<PurchaseItemWithGameCurrencyParams> purchaseItemWithGameCurrencySignal { get; set; }

	[Inject]
	public QuestRulesService questRulesService { get; set; }

	[Inject]
	public QuestDefinitionService questDefinitionService { get; set; }

	[Inject]
	public EventDefinitionsService eventDefinitionsService { get; set; }

	[Inject]
	public CardDefinitionService cardDefinitionService { get; set; }

	[Inject]
	public CardRulesService cardRulesService { get; set; }

	[Inject]
	public TimeService timeService { get; set; }

	[Inject]
	public PlayerRulesService playerRulesService { get; set; }

	[Inject]
	public EquipmentRulesService equipmentRulesService { get; set; }

	[Inject]
	public LevelUpPlayerSignal<Action> levelUpPlayerSignal { get; set; }

	[Inject]
	public IslandPvPRulesService islandPvpRulesService { get; set; }

	[Inject]
	public ShowPvPViewSignal<PvPViewParams> showPvPViewSignal { get; set; }

	[Inject]
	public PvPRulesService pvPRulesService { get; set; }

	[Inject]
	public NativePlatformAuthService nativePlatformAuthService { get; set; }

    [Inject]
    public StoreDefinitionService storeService { get; set; }
	#endregion

	/// <summary>
	/// Scene references assigned in the Unity inspector; the panel-switching handlers toggle these
	/// so only one panel is active at a time.
	/// </summary>
	[SerializeField]
	GameObject mainPanel;

	[SerializeField]
	GameObject playerPanel;

	[SerializeField]
	DebugLoadingStatsOrg loadingStatsPanel;

	[SerializeField]
	GameObject questsPanel;

	[SerializeField]
	DebugSetVariantPanelOrg debugSetVariantPanelOrg;

	[SerializeField]
	DebugCharactersOrg debugCharactersPanel;

	[SerializeField]
	public DebugLogPanelOrg debugLogPanelOrg;

	[SerializeField]
	DebugTimePanelOrg debugTimePanelOrg;

	[SerializeField]
	Text versionLabel;

	[SerializeField]
	TMP_Dropdown itemDropdown;

	[SerializeField]
	InputField itemQtyInput;

	[SerializeField]
	TMP_Dropdown equipmentDropdown;

	[SerializeField]
	InputField equipmentQtyInput;

	[SerializeField]
	GameObject questContentParent;

	[SerializeField]
	ScrollRect questScrollRect;

	[SerializeField]
	QuestItemDebugOrg questItemPrefab;

	[SerializeField]
	InputOverlayEffect inputOverlay;

	/// <summary>
	/// Option texts and their map are built together: each map key is the exact text shown in the
	/// dropdown, and its value is the inventory item name sent to the server.
	/// </summary>
	List<string> itemOptions = new List<string>();
	Dictionary<string, string> itemDropdownMap = new Dictionary<string, string>();
	List<string> equipmentOptions = new List<string>();
	Dictionary<string, string> equipmentDropdownMap = new Dictionary<string, string>();

    [SerializeField]
    Button unlinkAnonymousButton = null;

    [SerializeField]
    Button unlinkGameCenterButton = null;

    [SerializeField]
    Button unlinkGPGSButton = null;

    [SerializeField]
    Button unlinkFacebookButton = null;

	/// <summary>
	/// Number of card grants still waiting for a server reply, shared by DebugUnlockAllCharacters
	/// and CharacterUnlocked to decide when to hide the sync popup.
	/// </summary>
	int unlockedCharCount;

	void Update()
	{
		// See if we've got the required services.
		if (versionLabel != null && serverService != null)
		{
			// Reads the configured target string through the server manager's config; an empty or
			// null value is shown as "No Target".
			var newParam = serverService.GetServerManager().LocalConfService.conf.config.hockeyAppTarget;
			var newVersionLabelText = String.IsNullOrEmpty(newParam) ? "No Target" : newParam;

			// A null ID group is shown as "No App ID"; otherwise its id is used.
			var currentID = serverService.GetServerManager().LocalConfService.conf.config.GetIDGroup();
			var hockeyAppID = currentID == null ? "No App ID" : currentID.id;
			// Rebuilt every frame, giving a label of the form "version -- target -- id --
			// playerID", so config or player changes appear without reopening the view.
			versionLabel.text = serverService.GetServerManager().GetVersion() + " -- " + newVersionLabelText + " -- " + hockeyAppID + " -- " + playerService.GetPlayerID();
		}
	}

	public void StopLogging()
	{
		debugLogPanelOrg.StopLogging();
	}

	/// <summary>
	/// Clearing the options, lists and maps first lets Init run again without duplicates; a
	/// repeated label would otherwise make Dictionary.Add throw.
	/// </summary>
	public virtual void Init()
	{
		itemDropdown.ClearOptions();
		itemOptions.Clear();
		itemDropdownMap.Clear();
		AddItemToDropdown("Gold");
		AddItemToDropdown("SimTicket");
		AddItemToDropdown("GemEarned");
		AddItemToDropdown("GemPaid");
		AddItemToDropdown("AllyPoint");
		AddItemToDropdown("PvPPoint");
		AddItemToDropdown("PvPTrophy");
		AddItemToDropdown("GuildPoint");
		AddItemToDropdown("GuildCurrency");
		AddItemToDropdown("XP");

		AddItemToDropdown(MonocleGameConstants.GetSkillItemName(1));
		AddItemToDropdown(MonocleGameConstants.GetSkillItemName(2));
		AddItemToDropdown(MonocleGameConstants.GetSkillItemName(3));
		AddItemToDropdown(MonocleGameConstants.GetSkillItemName(4));

		// Adds one training item per tier, using indexes 0 to GetMaxTrainingItemTiers() - 1; a
		// maximum of 3 adds the names for tiers 0, 1 and 2.
		for (int i = 0; i < cardRulesService.GetMaxTrainingItemTiers(); i++)
		{
			AddItemToDropdown(MonocleGameConstants.GetTrainingItemName(i));
		}

		itemDropdown.AddOptions(itemOptions);
		// Default grant quantity; OnPlayerAddItemButton parses this field when pressed.
		itemQtyInput.text = "1000";

		equipmentDropdown.ClearOptions();
		equipmentOptions.Clear();
		equipmentDropdownMap.Clear();
		// Walks every equipment definition by index but lists only those with no recipe costs.
		int numEquipment = equipmentRulesService.GetNumEquipmentDefinitions();
		for (int i = 0; i < numEquipment; i++)
		{
			EquipmentDefinition equipment = equipmentRulesService.GetEquipmentDefinition(i);
			// Only want the items that we purchase.
			if (equipment.recipeCosts.Count <= 0)
			{
				// The equipment id plus a space is used as a prefix, so two pieces with the same
				// localized name still get distinct labels and distinct map keys.
				AddEquipmentToDropdown(MonocleGameConstants.GetEquipmentCurrencyName(equipment.id), equipment.id + " ");
			}
		}
		equipmentDropdown.AddOptions(equipmentOptions);
		equipmentQtyInput.text = "10";

        // Falls back to a scene search when the inspector field is empty; it can stay null, which
        // ToggleInputOverlayDebug allows for.
        if (inputOverlay == null)
        {
            inputOverlay = FindObjectOfType<InputOverlayEffect>();
        }
	}

	public void Setup()
	{
		debugLogPanelOrg.Initialize();
	}

	/// <summary>
	/// Builds the label as prefix, localized name and the raw name in parentheses, e.g. "Gold" with
	/// a localized "Coins" becomes "Coins(Gold)".
	/// </summary>
	void AddItemToDropdown(string currencyName, string prefix = "")
	{
		string localizedText = prefix + LocalizationManager.GetInstance().GetString("kLang_InventoryItem." + currencyName) + "(" + currencyName + ")";
		try
		{
			// The map entry is added before the option, so when a duplicate label throws an
			// ArgumentException the option is skipped too, and the list and map stay in step.
			itemDropdownMap.Add(localizedText, currencyName);
			itemOptions.Add(localizedText);
		}
		catch (Exception ex)
		{
			Debug.LogError("Error adding currency item " + localizedText);
			Debug.LogException(ex);
		}
	}

	/// <summary>
	/// Same as AddItemToDropdown, but the label has no raw name in parentheses, so uniqueness rests
	/// on the prefix passed in.
	/// </summary>
	void AddEquipmentToDropdown(string currencyName, string prefix = "")
	{
		string localizedText = prefix + LocalizationManager.GetInstance().GetString("kLang_InventoryItem." + currencyName);
		try
		{
			equipmentDropdownMap.Add(localizedText, currencyName);
			equipmentOptions.Add(localizedText);
		}
		catch (Exception ex)
		{
			Debug.LogError("Error adding equipment " + localizedText);
			Debug.LogException(ex);
		}
	}

	/// <summary>
	/// Every call puts the view back on the main panel and hides all sub-panels, whatever state it
	/// was left in.
	/// </summary>
	public void Show(NoParams ignored)
	{
		gameObject.SetActive(true);
		showHudNavBackButtonSignal.Dispatch(true, "Debug");
		mainPanel.SetActive(true);
		playerPanel.SetActive(false);
		questsPanel.SetActive(false);
		loadingStatsPanel.Hide();
		debugTimePanelOrg.Hide();
		debugLogPanelOrg.Hide();
		debugSetVariantPanelOrg.Hide();
		debugCharactersPanel.gameObject.SetActive(false);
        // The anonymous unlink is always available; the platform unlink buttons are enabled only
        // when the current native auth type matches, and Facebook only while its SDK reports a
        // login.
        unlinkAnonymousButton.interactable = true;
        unlinkGameCenterButton.interactable = (nativePlatformAuthService.util != null && nativePlatformAuthService.util.GetCurrentAuthType() == AuthRequest.AuthType.GAME_CENTER);
        unlinkGPGSButton.interactable = (nativePlatformAuthService.util != null && nativePlatformAuthService.util.GetCurrentAuthType() == AuthRequest.AuthType.GOOGLE_PLAY);
		unlinkFacebookButton.interactable = Facebook.Unity.FB.IsLoggedIn;
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Starts the Adjust SDK from local config; it does nothing if the config, app token or
	/// environment is missing.
	/// </summary>
	public void DebugStartAdjust()
	{
		AdjustConfiguration adjustConfig = localConfService.conf.config.adjustConfiguration;
		if (adjustConfig == null || string.IsNullOrEmpty(adjustConfig.appToken) || string.IsNullOrEmpty(adjustConfig.environment))
		{
			return;
		}
		com.adjust.sdk.AdjustEnvironment newEnvironment;

		try
		{
			// Enum.Parse is case-sensitive here, so an environment string that doesn't exactly
			// match an AdjustEnvironment name throws ArgumentException, which is logged and ends
			// the method.
			newEnvironment = (com.adjust.sdk.AdjustEnvironment)Enum.Parse(typeof(com.adjust.sdk.AdjustEnvironment), adjustConfig.environment);
		}
		catch (ArgumentException)
		{
			Debug.LogWarningFormat("AdjustEnvironment {0} is not valid", adjustConfig.environment);
			return;
		}

		com.adjust.sdk.AdjustConfig config = new com.adjust.sdk.AdjustConfig(adjustConfig.appToken, newEnvironment);
		config.setLogLevel(com.adjust.sdk.AdjustLogLevel.Verbose);
		config.setLogDelegate((string m) => Debug.LogFormat("Adjust: {0}", m));
		config.sceneName = "MonocleMainScene";
		// The attribution callback turns the SDK off, then records the attribution fields as an
		// analytics event stamped with the current service time.
		config.setAttributionChangedDelegate(
			(
				com.adjust.sdk.AdjustAttribution attribution) =>
				{
					// Lower-casing the network name before comparing means "Facebook" and
					// "facebook" both count; for that network the ad group and campaign are sent
					// as "facebook" instead of their real values.
					bool isFacebookCampaign = (!string.IsNullOrEmpty(attribution.network) && attribution.network.ToLower() == "facebook");

					com.adjust.sdk.Adjust.setEnabled(false);

					serverService.GetServerManager().RecordAnalytics(
						"attribution",
						timeService.s.time,
						new List<object>()
						{
							"attrAdGroup",
							isFacebookCampaign ? "facebook" : attribution.adgroup,
							"attrCampaign",
							isFacebookCampaign ? "facebook" : attribution.campaign,
							"attrCreative",
							attribution.creative,
							"attrNetwork",
							attribution.network
						},
						() => Debug.Log("Attribution logged"),
						(string err, ErrorResponse errorResp) => Debug.LogError("Adjust attribution failed: " + err + " " + errorResp.message));

				}, "Adjust");

		// Enabling before start is needed because the attribution callback disables the SDK;
		// without it a second start could run disabled.
		com.adjust.sdk.Adjust.setEnabled(true);

		com.adjust.sdk.Adjust.start(config);
	}

	/// <summary>
	/// Sends a test inbox item holding 42 earned gems, 300 PvP trophies and either a random card or
	/// 10 of its shards; the false argument is what sets it apart from DebugAddGlobalInboxItem.
	/// </summary>
	public void DebugAddIndividualInboxItem()
	{
		List<InventoryInfo> items = new List<InventoryInfo>();
		items.Add(new InventoryInfo()
		{
			itemName = "GemEarned",
			itemQuantity = 42,
		});
		items.Add(new InventoryInfo()
		{
			itemName = "PvPTrophy",
			itemQuantity = 300,
		});

		List<string> cardIds = new List<string>();
		ReadOnlyCollection<CardDefinitionInfo> cards = cardDefinitionService.GetCardDefinitions();
		// Random.Range with ints excludes the upper bound, so any index from 0 to Count - 1 can be
		// picked; an empty card list would make the indexer throw.
		CardDefinitionInfo randomCardDef = cards[UnityEngine.Random.Range(0, cards.Count)];
		// Range(0, 2) returns 0 or 1 with equal odds: 0 grants the card itself, 1 grants 10 shards
		// of it.
		if (UnityEngine.Random.Range(0, 2) == 0)
		{
			cardIds.Add(randomCardDef.cardDefinitionID);
		}
		else
		{
			items.Add(new InventoryInfo()
			{
				itemName = MonocleGameConstants.GetShardItemName(randomCardDef.cardDefinitionID),
				itemQuantity = 10,
			});
		}

		// The success callback is empty, so the local inbox isn't refreshed here.
		serverService.GetServerManager().DebugCreateInboxItem("Test My Item", "This is a test", "Sample Studio", items, cardIds, 42, false, (GetInboxItemsResponse response) =>
			{
			},
		(string httpError, ErrorResponse errResp) =>
		{
			Debug.LogErrorFormat(this.gameObject, string.Format("Http Error: {0}, ErrResp: {1}", httpError, errResp == null ? "<none>" : errResp.err));
		});
	}

	/// <summary>
	/// Like the individual version but always includes the random card, has no trophies, and passes
	/// true for the flag.
	/// </summary>
	public void DebugAddGlobalInboxItem()
	{
		List<InventoryInfo> items = new List<InventoryInfo>();
		items.Add(new InventoryInfo()
		{
			itemName = "GemEarned",
			itemQuantity = 42,
		});

		List<string> cardIds = new List<string>();
		ReadOnlyCollection<CardDefinitionInfo> cards = cardDefinitionService.GetCardDefinitions();
		CardDefinitionInfo randomCardDef = cards[UnityEngine.Random.Range(0, cards.Count)];
		cardIds.Add(randomCardDef.cardDefinitionID);

		serverService.GetServerManager().DebugCreateInboxItem("Test Global Item", "This is a test", "Sample Studio", items, cardIds, 42, true, (GetInboxItemsResponse response) =>
			{
			},
		(string httpError, ErrorResponse errResp) =>
		{
			Debug.LogErrorFormat(this.gameObject, string.Format("Http Error: {0}, ErrResp: {1}", httpError, errResp == null ? "<none>" : errResp.err));
		});
	}

	/// <summary>
	/// Sends a signed amount of one inventory item to the server; negative amounts remove, as
	/// OnPlayerRemoveEnergyButton does with -12.
	/// </summary>
	public void DebugAddCurrency(string currency, int qty, Action callback)
	{
		// Trophies can only be granted to players registered for island PvP, so the request is
		// never sent otherwise and a popup explains why.
		if (currency.Equals("PvPTrophy") && !playerService.IsPlayerRegisteredForIslandPvP())
		{
			Panel1ChoiceInfo panelInfo = new Panel1ChoiceInfo();
			panelInfo.confirmButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Ok");
			panelInfo.titleText = "NOPE";
			panelInfo.descriptionText = "You must be registered for PvP to give trophies";
			showPopup1Signal.Dispatch(panelInfo);
			return;
		}
		showServerSyncPopupSignal.Dispatch(true);
		// On success the server's full resulting inventory replaces the local values, then the
		// model-updated signal fires, the popup hides and the optional callback runs last; on
		// error the callback is not invoked.
		serverService.GetServerManager().DebugAddCurrency(currency, qty, (InventoryChangeResponse response) =>
			{
				playerService.SetInventoryItemValues(response.resultInventory);
				playerModelUpdatedSignal.Dispatch();
				showServerSyncPopupSignal.Dispatch(false);
				if (callback != null)
				{
					callback();
				}
			},
		(string httpError, ErrorResponse errResp) =>
		{
			Debug.LogErrorFormat(this.gameObject, string.Format("Http Error: {0}, ErrResp: {1}", httpError, errResp == null ? "<none>" : errResp.err));
			showServerSyncPopupSignal.Dispatch(false);
		});
	}

	/// <summary>
	/// Two chained requests: the server change, then a full player fetch; the sync popup stays up
	/// across both and is hidden by whichever callback ends the chain.
	/// </summary>
	public void DebugRemoveMissionAttempts()
	{
		showServerSyncPopupSignal.Dispatch(true);
		serverService.GetServerManager().DebugRemoveMissionAttempts(
			() =>
			{
				Debug.Log("Mission attempts removed.");

				serverService.GetServerManager().GetPlayer(
					(GetPlayerResponse getPlayerResp) =>
				{
					playerService.PopulateFromServerResponse(getPlayerResp);
					playerModelUpdatedSignal.Dispatch();
					showServerSyncPopupSignal.Dispatch(false);

				},
					(string httpError, ErrorResponse errorResponse) =>
				{
					showServerSyncPopupSignal.Dispatch(false);
					Debug.LogErrorFormat(this.gameObject, string.Format("Http Error: {0}, ErrResp: {1}", httpError, errorResponse == null ? "<none>" : errorResponse.err));
				});

			},
			(string httpError, ErrorResponse errResp) =>
			{
				showServerSyncPopupSignal.Dispatch(false);
				Debug.LogErrorFormat(this.gameObject, string.Format("Http Error: {0}, ErrResp: {1}", httpError, errResp == null ? "<none>" : errResp.err));
			});
	}

	public void DebugUnlockAllCharacters()
	{
		// The counter is reset and then raised once for each card the player lacks before any
		// reply is handled; cards already owned are skipped.
		unlockedCharCount = 0;

		foreach (CardDefinitionInfo currentCardDefinitionInfo in cardDefinitionService.GetCardDefinitions())
		{
			if (playerService.PlayerHasCard(currentCardDefinitionInfo.cardDefinitionID))
			{
				continue;
			}

			++unlockedCharCount;

			// Each request gets its own closure over the current definition, since a C# foreach
			// variable is fresh for every iteration.
			serverService.GetServerManager().DebugAddCard(currentCardDefinitionInfo.cardDefinitionID, () =>
				{
					if (currentCardDefinitionInfo != null)
					{
						// Builds the local record to match a freshly granted card: XP 0, every
						// skill at level 1, the first evolution level, equipment level 1 and six
						// empty equipment slots.
						List<CardInfo> cardsInfo = new List<CardInfo>();
						CardInfo cardInfo = new CardInfo();
						cardInfo.cardID = currentCardDefinitionInfo.cardDefinitionID;
						cardInfo.xp = 0;
						cardInfo.skillLevels = new Dictionary<string, int>();
						foreach (SkillDefinitionInfo currentSkill in currentCardDefinitionInfo.skillsList)
						{
							cardInfo.skillLevels.Add(currentSkill.skillId, 1);
						}
						cardInfo.evoLevel = currentCardDefinitionInfo.firstEvoLevel;
						cardInfo.equipmentLevel = 1;
						//initialize equipments at false for all equipment slot
						cardInfo.equipmentAtSlots = new List<bool>(6) { false, false, false, false, false, false };
						cardsInfo.Add(cardInfo);

						playerService.AddCardsToPlayerInventory(cardsInfo);
						CharacterUnlocked();

					}
				},
	(string httpError, ErrorResponse errResp) =>
			{
				Debug.LogErrorFormat(this.gameObject, string.Format("Http Error: {0}, ErrResp: {1}", httpError, errResp == null ? "<none>" : errResp.err));
			});

		}
		// The popup is shown only if at least one request went out; with three missing cards the
		// counter is 3 and the third successful reply brings it to 0 and hides it.
		if (unlockedCharCount > 0)
		{
			showServerSyncPopupSignal.Dispatch(true);
		}
	}

	/// <summary>
	/// Called once per successful card grant; hides the sync popup when the count of pending grants
	/// reaches zero or below.
	/// </summary>
	private void CharacterUnlocked()
	{
		--unlockedCharCount;
		if (unlockedCharCount <= 0)
		{
			showServerSyncPopupSignal.Dispatch(false);
		}
	}

	/// <summary>
	/// Completes all missions on the server, refreshes the player and only then fills in the popup
	/// text and shows it.
	/// </summary>
	public void DebugUnlockAllMissions()
	{
		showServerSyncPopupSignal.Dispatch(true);
		Panel1ChoiceInfo results = new Panel1ChoiceInfo();
		results.confirmButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Ok");
		results.titleText = "Unlocked!";
		serverService.GetServerManager().DebugCompleteAllMissions(() =>
			{
				serverService.GetServerManager().GetPlayer((GetPlayerResponse getPlayerResp) =>
					{
						playerService.PopulateFromServerResponse(getPlayerResp);
						playerModelUpdatedSignal.Dispatch();
						results.descriptionText = "All Missions Unlocked!";
						showPopup1Signal.Dispatch(results);
						showServerSyncPopupSignal.Dispatch(false);
					},
				(string httpError, ErrorResponse errorResponse) =>
					{
						showServerSyncPopupSignal.Dispatch(false);
						Debug.LogErrorFormat(this.gameObject, string.Format("Http Error: {0}, ErrResp: {1}", httpError, errorResponse == null ? "<none>" : errorResponse.err));

					});
			},
	(string httpError, ErrorResponse errResp) =>
			{
				showServerSyncPopupSignal.Dispatch(false);
				Debug.LogErrorFormat(this.gameObject, string.Format("Http Error: {0}, ErrResp: {1}", httpError, errResp == null ? "<none>" : errResp.err));
			});
	}

	public void DebugRenamePlayer()
	{
		showServerSyncPopupSignal.Dispatch(true);
		Panel1ChoiceInfo results = new Panel1ChoiceInfo();
		results.confirmButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Ok");
		results.titleText = "New Name!";
		// An empty string is sent as the new name; the name shown afterwards is read back from the
		// refreshed player rather than assumed.
		serverService.GetServerManager().UpdatePlayerName(string.Empty, () =>
			{
				serverService.GetServerManager().GetPlayer((GetPlayerResponse getPlayerResp) =>
					{
						playerService.PopulateFromServerResponse(getPlayerResp);
						playerModelUpdatedSignal.Dispatch();
						results.descriptionText = "Your New Name Is\n" + getPlayerResp.name;
						showPopup1Signal.Dispatch(results);
						showServerSyncPopupSignal.Dispatch(false);

					},
					(string httpError, ErrorResponse errorResponse) =>
					{
						showServerSyncPopupSignal.Dispatch(false);
						Debug.LogErrorFormat(this.gameObject, string.Format("Http Error: {0}, ErrResp: {1}", httpError, errorResponse == null ? "<none>" : errorResponse.err));

					});
			},
				(string httpError, ErrorResponse errResp) =>
			{
				showServerSyncPopupSignal.Dispatch(false);
				Debug.LogErrorFormat(this.gameObject, string.Format("Http Error: {0}, ErrResp: {1}", httpError, errResp == null ? "<none>" : errResp.err));
			});
	}

	/// <summary>
	/// Requires the player to be in a guild; after the server fills it, the current guild is
	/// fetched so local guild info matches.
	/// </summary>
	public void OnDebugFillGuildButton()
	{
		if (!playerService.HasGuild())
		{
			Panel1ChoiceInfo results = new Panel1ChoiceInfo();
			results.confirmButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Ok");
			results.titleText = "NOPE!";
			results.descriptionText = "You need to be in a guild";
			showPopup1Signal.Dispatch(results);
			return;
		}

		showServerSyncPopupSignal.Dispatch(true);
		serverService.GetServerManager().DebugFillGuild(
			() =>
			{
				Debug.Log("Debug fill guild - OK");
				serverService.GetServerManager().GetCurrentGuild(
					(GetGuildResponse resp) =>
					{
						playerService.UpdateGuildInfo(resp.guild);
						showServerSyncPopupSignal.Dispatch(false);
					},
					(string httpError, ErrorResponse errorResponse) =>
					{
						showServerSyncPopupSignal.Dispatch(false);
						Debug.LogErrorFormat(this.gameObject, string.Format("Http Error: {0}, ErrResp: {1}", httpError, errorResponse == null ? "<none>" : errorResponse.err));
					});
			},
			(string httpError, ErrorResponse errorResponse) =>
			{
				showServerSyncPopupSignal.Dispatch(false);
				Debug.LogErrorFormat(this.gameObject, string.Format("Http Error: {0}, ErrResp: {1}", httpError, errorResponse == null ? "<none>" : errorResponse.err));
			}
		);
	}

    /// <summary>
    /// Checks that the client RNG reproduces the server's sequence: the server returns a seed plus
    /// expected ints and doubles, and a local generator seeded the same way must yield identical
    /// values in the same order.
    /// </summary>
    public void DebugTestRNG()
    {
        showServerSyncPopupSignal.Dispatch(true);
        Panel1ChoiceInfo results = new Panel1ChoiceInfo();
        results.confirmButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Ok");
        results.titleText = "RNG Check Result";
        results.descriptionText = "Everything's nominal.";
        serverService.GetServerManager().DebugTestRNG((TestRNGResponse r) =>
        {
            Debug.Log("Checking RNG for errors with seed " + r.seed);
            // One generator serves both loops, so the doubles are drawn after the ints; changing
            // the loop order would shift every value.
            jalvabex.prirovex.monocle.server.Misc.RNG rng = new jalvabex.prirovex.monocle.server.Misc.LinearRNG(r.seed);

            // Each loop stops at its first mismatch; if both loops fail, the double message
            // overwrites the int message.
            foreach (int expectedInt in r.ints.ToArray())
            {
                int randoInt = rng.NextInt();
                if (randoInt != expectedInt)
                {
                    Debug.Log("<color=orange>Bad RNG int values!</color> " + expectedInt + " : " + randoInt);
                    results.descriptionText = "Bad int found.";
                    break;
                }
            }

            foreach (double expectedDouble in r.doubles.ToArray())
            {
                double randoDouble = rng.NextDouble();
                // Doubles are compared with exact equality, so any bit-level difference in the
                // generator counts as a mismatch.
                if (randoDouble != expectedDouble)
                {
                    Debug.Log("<color=red>Bad RNG double values!</color> " + expectedDouble + " : " + randoDouble);
                    results.descriptionText = "Bad double found.";
                    break;
                }
            }

            Debug.Log("RNG checking complete.");

            showPopup1Signal.Dispatch(results);
            showServerSyncPopupSignal.Dispatch(false);
        },
        (string httpError, ErrorResponse errResp) =>
    {
        showServerSyncPopupSignal.Dispatch(false);
        Debug.LogErrorFormat(this.gameObject, string.Format("Http Error: {0}, ErrResp: {1}", httpError, errResp == null ? "<none>" : errResp.err));
    });
    }

	/// <summary>
	/// Grants a single card on the server. The callback is invoked without a null check and before
	/// the model-updated signal, so callers must pass one; on error it is not called.
	/// </summary>
	public void DebugAddCard(string cardID, Action callback)
	{
		serverService.GetServerManager().DebugAddCard(cardID,
			() =>
				{
					callback();
					playerModelUpdatedSignal.Dispatch();
				},
		(string httpError, ErrorResponse errResp) =>
			{
				Debug.LogErrorFormat(this.gameObject, string.Format("Http Error: {0}, ErrResp: {1}", httpError, errResp == null ? "<none>" : errResp.err));
			});
	}

	/// <summary>
	/// Fetches quest progress from the server, replaces the player's local copy, and recreates one
	/// debug row per quest definition.
	/// </summary>
	void RebuildQuestsPanel()
	{
        showServerSyncPopupSignal.Dispatch(true);
		serverService.GetServerManager().GetQuests((GetQuestsResponse response) =>
			{
				playerService.ReplaceQuestProgressInfo(response);

				// Destroy is deferred to the end of the frame in Unity, so childCount and GetChild
				// stay valid while the loop runs.
				for (int i = 0; i < questContentParent.transform.childCount; ++i)
				{
					GameObject.Destroy(questContentParent.transform.GetChild(i).gameObject);
				}

				int numQuests = questDefinitionService.GetNumQuests();
				for (int j = 0; j < numQuests; ++j)
				{
					QuestDefinitionInfo questDef = questDefinitionService.GetQuestDefinition(j);
					var questItemOrg = GameObject.Instantiate<QuestItemDebugOrg>(questItemPrefab);
					questItemOrg.transform.SetParent(questContentParent.transform);
					// Scale is reset after parenting so each row keeps its prefab size under the
					// content parent.
					questItemOrg.transform.localScale = Vector3.one;
					// Each row calls back into this view for reset, increment and decrement, and
					// those handlers rebuild the panel after the server accepts the new state.
					questItemOrg.onResetButtonPressed = OnQuestResetSelected;
					questItemOrg.onIncrementButtonPressed = OnQuestIncrementSelected;
					questItemOrg.onDecrementButtonPressed = OnQuestDecrementSelected;

					// Rows get the player's stored progress for that quest id, as refreshed at the
					// start of this callback.
					QuestProgressInfo questProgressInfo = playerService.GetQuestProgressInfo(questDef.id);
					questItemOrg.SetQuestInfo(questDefinitionService, questDef, questProgressInfo);

				}
                showServerSyncPopupSignal.Dispatch(false);
			},
	(string httpError, ErrorResponse errorResponse) =>
			{
				showServerSyncPopupSignal.Dispatch(false);
			});
	}

	public void OnEditCardsButton()
	{
		debugCharactersPanel.Show(this);
	}

    public void OnCampaign3DViewButton()
    {
        CampaignMissionSelectViewParams viewParams = new CampaignMissionSelectViewParams();
        showCampaignMissionSelectViewSignal.Dispatch(viewParams);
    }

	public void OnPvP3DViewButton()
	{
		int plevel = playerService.GetPlayerLevel();
		if (plevel < pvPRulesService.GetRequiredPlayerLevel())
		{
			Panel1ChoiceInfo results = new Panel1ChoiceInfo();
			results.confirmButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Ok");
			results.titleText = "Nope";
			results.descriptionText = "Need to be at least level " + pvPRulesService.GetRequiredPlayerLevel();
			showPopup1Signal.Dispatch(results);
		}
		else
		{
			PvPViewParams pvpViewParams = new PvPViewParams();
			pvpViewParams.use3DView = true;
			showPvPViewSignal.Dispatch(pvpViewParams);
		}
	}

	public void OnShowDebugLogSignal()
	{
		Show(null);
		debugLogPanelOrg.Show();
	}

	public void OnDebugLogButton()
	{
		debugLogPanelOrg.Show();
	}

	public void OnDebugSetVariantButton()
	{
		mainPanel.SetActive(false);
		debugSetVariantPanelOrg.Show(this);
	}

	/// <summary>
	/// Sets the row's progress back to zero, not completed and not claimed, sends that state, and
	/// rebuilds the panel once the server replies.
	/// </summary>
	public void OnQuestResetSelected(QuestItemDebugOrg questItemOrg)
	{
		QuestProgressInfo progressInfo = questItemOrg.GetQuestProgressInfo();
		progressInfo.progress = 0;
		progressInfo.isClaimed = false;
		progressInfo.isCompleted = false;
        showServerSyncPopupSignal.Dispatch(true);
		serverService.GetServerManager().DebugSetQuestState(progressInfo, (GetQuestsResponse obj) =>
			{
                showServerSyncPopupSignal.Dispatch(false);
				RebuildQuestsPanel();
			},
	(string httpError, ErrorResponse errorResponse) =>
			{
				showServerSyncPopupSignal.Dispatch(false);
			});
	}

	/// <summary>
	/// Raises progress by one and caps it at the quest's completion point: with completedAt 5,
	/// progress 4 becomes 5 and is marked completed, and progress 5 stays 5.
	/// </summary>
	public void OnQuestIncrementSelected(QuestItemDebugOrg questItemOrg)
	{
		QuestProgressInfo progressInfo = questItemOrg.GetQuestProgressInfo();
		QuestDefinitionInfo questInfo = questDefinitionService.GetQuestDefinition(progressInfo.questID);

		progressInfo.progress++;

		if (progressInfo.progress >= questInfo.completedAt)
		{
			progressInfo.progress = questInfo.completedAt;
			progressInfo.isCompleted = true;
		}

        showServerSyncPopupSignal.Dispatch(true);
		serverService.GetServerManager().DebugSetQuestState(progressInfo, (GetQuestsResponse obj) =>
			{
                showServerSyncPopupSignal.Dispatch(false);
				RebuildQuestsPanel();
			},
	(string httpError, ErrorResponse errorResponse) =>
			{
				showServerSyncPopupSignal.Dispatch(false);
			});

		// The panel is rebuilt here right away and again in the success callback after the server
		// replies.
		RebuildQuestsPanel();
	}

	/// <summary>
	/// Lowers progress by one; reaching zero or below takes the reset path, so progress 1 becomes a
	/// full reset rather than a plain state of 0.
	/// </summary>
	public void OnQuestDecrementSelected(QuestItemDebugOrg questItemOrg)
	{
		QuestProgressInfo progressInfo = questItemOrg.GetQuestProgressInfo();
		progressInfo.progress--;

		if (progressInfo.progress <= 0)
		{
			OnQuestResetSelected(questItemOrg);
		}
		else
		{
            showServerSyncPopupSignal.Dispatch(true);
			serverService.GetServerManager().DebugSetQuestState(progressInfo, (GetQuestsResponse obj) =>
				{
                    showServerSyncPopupSignal.Dispatch(false);
					RebuildQuestsPanel();
				},
				(string httpError, ErrorResponse errorResponse) =>
				{
					showServerSyncPopupSignal.Dispatch(false);
				});
		}

		RebuildQuestsPanel();
	}

	/// <summary>
	/// Returns true after hiding the view, to the caller that handles the HUD back button.
	/// </summary>
	public bool OnNavBackButtonTriggered()
	{
		Hide();
		return true;
	}

	/// <summary>
	/// Hides the view, fires the new-config signal, then opens the main menu with null parameters.
	/// </summary>
	public void OnRestartButton()
	{
		Hide();
		newVersionSignal.Dispatch();
		showMainMenuViewSignal.Dispatch(null);
	}

	/// <summary>
	/// The quest fetch is started before the panels switch; rows appear when the asynchronous reply
	/// arrives.
	/// </summary>
	public void OnQuestsDebugButton()
	{
		RebuildQuestsPanel();
		mainPanel.SetActive(false);
		playerPanel.SetActive(false);
		questsPanel.SetActive(true);
		loadingStatsPanel.Hide();
		debugCharactersPanel.gameObject.SetActive(false);
	}

	public void OnPlayerDebugButton()
	{
		mainPanel.SetActive(false);
		playerPanel.SetActive(true);
		questsPanel.SetActive(false);
		loadingStatsPanel.Hide();
		debugCharactersPanel.gameObject.SetActive(false);
	}

	public void OnLoadingStatsDebugButton()
	{
		mainPanel.SetActive(false);
		playerPanel.SetActive(false);
		questsPanel.SetActive(false);
		// Unlike the other sub-panels, the loading stats panel is shown with a reference to this
		// view.
		loadingStatsPanel.Show(this);
		debugCharactersPanel.gameObject.SetActive(false);
	}

	public void OnCharactersDebugButton()
	{
		mainPanel.SetActive(false);
		playerPanel.SetActive(false);
		questsPanel.SetActive(false);
		loadingStatsPanel.Hide();

		debugCharactersPanel.gameObject.SetActive(true); // important that we do this after showing the parent!
	}

	public void OnUnlockCharacterButton()
	{
	}

	/// <summary>
	/// Grants exactly the XP missing for the next level. At level 4 with 350 XP and 500 needed for
	/// level 5, it adds 150; at the maximum level nothing is sent.
	/// </summary>
	public void OnPlayerXPButton()
	{
		int playerXP = playerService.GetPlayerXP();
		int playerLevel = playerService.GetPlayerLevel();
		if (playerLevel < playerRulesService.GetMaxPlayerLevel())
		{
			int xpNeededForLevelUp = playerRulesService.GetNeededXPForLevel(playerLevel + 1) - playerXP;
			// The success handler dispatches the level-up when the player can now level, so this
			// grant is followed by an actual level-up.
			DebugAddCurrency("XP", xpNeededForLevelUp, OnDebugAddCurrencySuccess);
		}
	}

	public void OnPlayerGemButton()
	{
		DebugAddCurrency("GemEarned", 1000, OnDebugAddCurrencySuccess);
	}

	public void OnPlayerGoldButton()
	{
		DebugAddCurrency("Gold", 1000, OnDebugAddCurrencySuccess);
	}

	public void OnPlayerAddItemButton()
	{
		// The selected option's text is the map key, so this works only while the dropdown options
		// are exactly the texts Init put into the map.
		string localizedText = itemDropdown.options[itemDropdown.value].text;
		string itemName = itemDropdownMap[localizedText];

		// int.Parse throws a FormatException on non-numeric text, and negative values go through
		// as removals.
		int qty = int.Parse(itemQtyInput.text);

		DebugAddCurrency(itemName, qty, OnDebugAddCurrencySuccess);
	}

	public void OnPlayerAddEquipmentButton()
	{
		string localizedText = equipmentDropdown.options[equipmentDropdown.value].text;
		// Same lookup as the item button, using the equipment map filled in Init.
		string equipmentName = equipmentDropdownMap[localizedText];

		int qty = int.Parse(equipmentQtyInput.text);

		DebugAddCurrency(equipmentName, qty, OnDebugAddCurrencySuccess);
	}

	public void OnPlayerAddEnergyButton()
	{
		// Tops energy up to the maximum, ignoring bonus energy: with a max of 60 and 45 current it
		// adds 15; at or above the max nothing is sent.
		int energyNeededForMax = playerService.GetMaxEnergy() - playerService.GetEnergyWithoutBonus();
		if (energyNeededForMax > 0)
		{
			DebugAddCurrency("Energy", energyNeededForMax, OnDebugAddCurrencySuccess);
		}
	}

	public void OnPlayerAddBonusEnergyButton()
	{
		DebugAddCurrency(MonocleGameConstants.GetBonusEnergyItemName(), 12, OnDebugAddCurrencySuccess);
	}

	public void OnPlayerRemoveEnergyButton()
	{
		DebugAddCurrency("Energy", -12, OnDebugAddCurrencySuccess);
	}

	/// <summary>
	/// An empty callback is passed, so this grant skips the level-up check the other buttons run.
	/// </summary>
	public void OnPlayerAddMissionCurrencyButton()
	{
		DebugAddCurrency("SimTicket", 10, () => { });
	}

	public void OnPlayerRemoveMissionAttemptsButton()
	{
		DebugRemoveMissionAttempts();
	}

	public void OnFillPvPIslandCurrency()
	{
		// Sets island PvP activity to one below the maximum collectable reward: a maximum of 100
		// gives 99.
		int amount = islandPvpRulesService.GetMaxCollectRewardCurrency() - 1;
		serverService.GetServerManager().DebugSetIslandPvpActivity(amount, (GetIslandPvpRewardsStateResponse obj) =>
			{
				Panel1ChoiceInfo results = new Panel1ChoiceInfo();
				results.confirmButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Ok");
				results.titleText = "Done";
				results.descriptionText = "Currency set to " + amount;
				showPopup1Signal.Dispatch(results);
			},
			(string httpError, ErrorResponse errorResponse) =>
			{
				Panel1ChoiceInfo results = new Panel1ChoiceInfo();
				results.confirmButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Ok");
				results.titleText = errorResponse.err;
				results.descriptionText = errorResponse.message;
				showPopup1Signal.Dispatch(results);
			});
	}

	public void OnPopulatePvpIsland()
	{
		serverService.GetServerManager().DebugPopulatePvpIsland(() =>
			{
				Panel1ChoiceInfo results = new Panel1ChoiceInfo();
				results.confirmButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Ok");
				results.titleText = "Done";
				results.descriptionText = "Your current island's outer tier is full.";
				showPopup1Signal.Dispatch(results);
			}, (string httpError, ErrorResponse errorResponse) =>
			{
				Panel1ChoiceInfo results = new Panel1ChoiceInfo();
				results.confirmButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Ok");
				results.titleText = errorResponse.err;
				results.descriptionText = errorResponse.message;
				showPopup1Signal.Dispatch(results);
			});
	}

    /// <summary>
    /// Like the other unlink buttons, this runs only after the confirmation popup; on success it
    /// also stops analytics and clears stored prefs before returning to the main menu.
    /// </summary>
    public void OnUnlinkAccountButton()
    {
        WorkUnlinkProcess("Are you sure you want to unlink this account?", () =>
        {
            serverService.GetServerManager().DebugUnlinkAccount(() =>
            {
                analyticsService.Stop();
                playerService.ClearTNGPrefs();
                newVersionSignal.Dispatch();
                Hide();
                showMainMenuViewSignal.Dispatch(null);
            },
            (string httpError, ErrorResponse errResp) =>
            {
                Debug.LogErrorFormat(this.gameObject, string.Format("Http Error: {0}, ErrResp: {1}", httpError, errResp == null ? "<none>" : errResp.err));
            });
        });
    }

    /// <summary>
    /// Removes only the anonymous login from the account, then fires the new-config signal and
    /// returns to the main menu.
    /// </summary>
    public void OnUnlinkAnonymousID()
    {
        WorkUnlinkProcess("Are you sure you want to unlink ANONYMOUS ID on this account?", () =>
        {
            serverService.GetServerManager().DebugUnlinkAccount(AuthRequest.AuthType.ANONYMOUS, () =>
                {
                    newVersionSignal.Dispatch();
                    Hide();
                    showMainMenuViewSignal.Dispatch(null);
                },
                (string httpError, ErrorResponse errResp) =>
                {
                    Debug.LogErrorFormat(this.gameObject, string.Format("Http Error: {0}, ErrResp: {1}", httpError, errResp == null ? "<none>" : errResp.err));
                });
        });
    }

    public void OnUnlinkGameCenterID()
    {
        WorkUnlinkProcess("Are you sure you want to unlink GAME CENTER ID on this account?", () =>
        {
            serverService.GetServerManager().DebugUnlinkAccount(AuthRequest.AuthType.GAME_CENTER, () =>
                {
                    newVersionSignal.Dispatch();
                    Hide();
                    showMainMenuViewSignal.Dispatch(null);
                },
                (string httpError, ErrorResponse errResp) =>
                {
                    Debug.LogErrorFormat(this.gameObject, string.Format("Http Error: {0}, ErrResp: {1}", httpError, errResp == null ? "<none>" : errResp.err));
                });
        });
    }

    public void OnUnlinkGPGSID()
    {
        WorkUnlinkProcess("Are you sure you want to unlink GOOGLE PLAY GAMES SERVICES ID on this account?", () =>
        {
            serverService.GetServerManager().DebugUnlinkAccount(AuthRequest.AuthType.GOOGLE_PLAY, () =>
                {
                    newVersionSignal.Dispatch();
                    Hide();
                    showMainMenuViewSignal.Dispatch(null);
                },
                (string httpError, ErrorResponse errResp) =>
                {
					Debug.LogErrorFormat(this.gameObject, string.Format("Http Error: {0}, ErrResp: {1}", httpError, errResp == null ? "<none>" : errResp.err));
                });
        });
    }

	public void OnUnlinkFacebookID()
	{
		WorkUnlinkProcess("Are you sure you want to unlink FACEBOOK ID on this account?", () =>
			{
				// The pref is set to 0 and the SDK logged out before the server call; the key is
				// deleted only on success, so after a failure it stays at 0.
				PlayerPrefs.SetInt("FACEBOOK_LOGIN_PREVIOUS_KEY", 0);
				Facebook.Unity.FB.LogOut();
				serverService.GetServerManager().DebugUnlinkAccount(AuthRequest.AuthType.FACEBOOK, () =>
					{
						PlayerPrefs.DeleteKey("FACEBOOK_LOGIN_PREVIOUS_KEY");
						newVersionSignal.Dispatch();
						Hide();
						showMainMenuViewSignal.Dispatch(null);
					},
				(string httpError, ErrorResponse errResp) =>
					{
						Debug.LogErrorFormat(this.gameObject, string.Format("Http Error: {0}, ErrResp: {1}", httpError, errResp == null ? "<none>" : errResp.err));
					});
			});
	}

    /// <summary>
    /// Fetches native platform credentials and sends them to the server to reset achievements; its
    /// success popup's confirm button quits the application.
    /// </summary>
    public void OnResetNativeAchievements()
    {
        nativePlatformAuthService.util.FetchNativePlatformAuthCredentials(
            (string creds) =>
        {
            serverService.GetServerManager().DebugResetGoogleAchievements(
                creds,
                () =>
            {
                Debug.Log("Reset GPGS Achievements - OK");
                Panel1ChoiceInfo panelData = new Panel1ChoiceInfo();
                panelData.titleText = "Reset OK";
                panelData.descriptionText = "The game must now quit to complete this operation. You may also need to restart you device to clear caches.";
                panelData.confirmButtonText = "OK";
                panelData.callback = () =>
                {
                    Application.Quit();
                };
                showPopup1Signal.Dispatch(panelData);

            },
            (string httpError, ErrorResponse errResp) =>
            {
                Debug.LogErrorFormat(this.gameObject, string.Format("Reset GPGS Achievements - Server Error: {0}, ErrResp: {1}", httpError, errResp == null ? "<none>" : errResp.err));
            });
        },
        (string err) =>
        {
            Debug.LogErrorFormat("Failed to fetch token to reset achievements: {0}", err);
        },
            false);
    }

	/// <summary>
	/// Shows a two-choice confirmation whose second button runs the given action; nothing happens
	/// unless that button is chosen.
	/// </summary>
	void WorkUnlinkProcess(string message, Action action)
	{
		Panel2ChoiceInfo results = new Panel2ChoiceInfo();        
		results.titleText = "Delete Account?";
		results.descriptionText = message;
		results.option2ButtonCallback = action;
		results.option2ButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Confirm");
		showPopup2Signal.Dispatch(results);
	}

    /// <summary>
    /// Loads the scene by name, which Unity can do only if a scene called "MainMenu" is in the
    /// build settings.
    /// </summary>
    public void OnFacebookButton()
    {
         UnityEngine.SceneManagement.SceneManager.LoadScene("MainMenu");
    }

    public void OnAddGlobalInboxItemButton()
    {
        DebugAddGlobalInboxItem();
    }

    public void OnAddIndividualInboxItemButton()
    {
        DebugAddIndividualInboxItem();
    }

	public void OnTakeHeadshotsButton()
	{
		takeCharacterHeadshotsSignal.Dispatch();
	}

	public void OnEventTimeDebugButton()
	{
		debugTimePanelOrg.Show(timeService);
	}

	/// <summary>
	/// The view is hidden first; the call through the null local then throws a
	/// NullReferenceException, so OnRestartButton never runs.
	/// </summary>
	public void OnTriggerClientNreButton()
	{
		Hide();
        DebugCommandsView dcv = null;
        dcv.OnRestartButton();
	}

	/// <summary>
	/// Schedules two local notifications with distinct identifiers and values 10 and 20.
	/// </summary>
	public void OnTestNotificationButton()
	{
		notificationsService.localNotificationsManager.ScheduleNotification("notes:test", 
			"Test Local Note", 
			"This is just a test!", 
			10);
		notificationsService.localNotificationsManager.ScheduleNotification("notes:test2", 
			"Test Local Note 2", 
			"This is just a SECOND test!", 
			20);
	}

	/// <summary>
	/// Shared success handler for currency grants: if the new inventory lets the player level up, a
	/// level-up is dispatched with an empty completion callback.
	/// </summary>
	public void OnDebugAddCurrencySuccess()
	{
		Debug.Log("OnDebugAddCurrencySuccess");
		if (playerService.CanPlayerLevelUp())
		{
			levelUpPlayerSignal.Dispatch(() => { });
		}
	}

	/// <summary>
	/// inputOverlay can still be null when Init's scene search found nothing, so the toggle is
	/// skipped then.
	/// </summary>
	public void ToggleInputOverlayDebug()
	{
		if (inputOverlay != null)
		{
			inputOverlay.ToggleDebugConsole();
		}
	}

	/// <summary>
	/// Only an error callback is supplied; the failure is written to the log.
	/// </summary>
	public void TestCauseServerError()
	{
		serverService.GetServerManager().DebugCauseServerError(
			(string httpError, ErrorResponse errorResponse) =>
			{
				Debug.LogErrorFormat("Http Error: {0}, ErrResp: {1}", httpError, errorResponse == null ? "<none>" : errorResponse.err);
			});
	}

    /// <summary>
    /// Fetches the PvP win and defend counts and writes them to the log only.
    /// </summary>
    public void OnDebugGetPvPWDStatus()
    {
        serverService.GetServerManager().GetPvpWinDefendStatus(
            (PvPWinDefendStatusResponse result) =>
                {
                    Debug.LogFormat("PvP WD Status: Wins is {0}  Defends is {1}", result.battlesWon, result.battlesDefended);
                },
                (string httpError, ErrorResponse errorResponse) =>
                {
                    Debug.LogErrorFormat("Http Error: {0}, ErrResp: {1}", httpError, errorResponse == null ? "<none>" : errorResponse.err);
                }
        );
    }

	/// <summary>
	/// Calls the player service's notification registration and writes a log line before it.
	/// </summary>
	public void OnRegisterForNotesIOS()
	{
		Debug.Log("Testing iOS notification registration");
		playerService.RegisterForNotifications();
	}

	public void OnPlayerModelUpdated()
	{
	}
}
}
