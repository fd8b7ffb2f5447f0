/*
 * A screen that switches between an events list panel and the mission panel of one event, with
 * services and signals injected into its properties. Init must run before Show, because it hands
 * this view to the list panel, which reads the view's services. Show calls Populate, which
 * rebuilds the list and picks the daily or special tab, or opens one event, from its params.
 * currentEventDefinitionInfo records whether one event is open. The back, player-update and tab
 * paths read it, together with the list panel's showingDaily flag, to decide what to redraw.
 */
using strange.extensions.mediation.impl;
using jalvabex.prirovex.sharedcomponents.core;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using jalvabex.prirovex.sharedcomponents.audiomanager;


namespace jalvabex.prirovex.monocle {
	public class EventsView : View, jalvabex.prirovex.sharedcomponents.core.IGameComponent<EventsViewParams>, jalvabex.prirovex.sharedcomponents.core.HideableGameComponent {

		[Inject] public MonocleAssetsManagementService assetsMgtService { get; set; }
		[Inject] public PlayerService playerService { get; set; }
		[Inject] public CardDefinitionService cardDefinitionService { get; set; }
		[Inject] public EquipmentRulesService equipmentRulesService { get; set; }
		[Inject] public CardRulesService cardRulesService { get; set; }

		[Inject] public ShowInventoryItemDetailsPopupViewSignal<ShowInventoryItemDetailsParams> showInventoryItemDetailsPopupViewSignal { get; set; }
		[Inject] public EventDefinitionsService eventDefinitionsService { get; set; }
		[Inject] public jalvabex.prirovex.sharedcomponents.core.TimeService timeService { get; set; }
		[Inject] public CampaignsService campaignsService { get; set; }
		[Inject] public SharedLootService lootService { get; set; }
		[Inject] public FtueManagerService ftueManagerService { get; set; }

		[Inject] public ShowMissionRewardsPopupViewSignal<MissionRewardsPopupViewParams> showMissionRewardsPopupViewSignal { get; set; }
		[Inject] public ShowSquadSelectionViewSignal<SquadSelectionViewParams> showSquadSelectionViewSignal { get; set; }
		[Inject] public ShowSimulateMissionPopupViewSignal<SimulateMissionPopupViewParams> showSimulateMissionPopupViewSignal { get; set; }
		[Inject] public StartMissionSignal<StartMissionParams> startMissionSignal { get; set; }
		[Inject] public ShowHudNavBackButtonSignal<bool,string> showHudNavBackButtonSignal { get; set; }

		[Inject] public ResetAttemptTicketsSignal<ResetAttemptTicketsParams> resetAttemptTicketsSignal { get; set; }

		[Inject] public jalvabex.prirovex.sharedcomponents.popupmanager.ShowPopup2ChoiceSignal<jalvabex.prirovex.sharedcomponents.popupmanager.Panel2ChoiceInfo> showPopup2ChoiceSignal { get; set; }
		[Inject] public jalvabex.prirovex.sharedcomponents.popupmanager.ShowPopup1ChoiceSignal<jalvabex.prirovex.sharedcomponents.popupmanager.Panel1ChoiceInfo> showPopup1Signal { get; set; }

		[Inject] public NavBackButtonTriggered<bool> navBackButtonTriggered { get; set; }
		[Inject] public HomeButtonTriggeredSignal homeButtonTriggered { get; set; }

		[SerializeField]
		private EventsCampaignPanelOrg eventsCampaignPanel;

		[SerializeField]
		private EventMissionsPanelOrg eventMissionsPanel;

		public ButtonBadgeOrg homeButtonBadge;

		/// <summary>
		/// Non-null only while one event's mission panel is open. The tab methods reset it to null.
		/// </summary>
		EventDefinitionInfo currentEventDefinitionInfo;

		/// <summary>
		/// PopulateForEventMission writes into this object, so Populate must have set it first.
		/// </summary>
		EventsViewParams currentEventsViewParams;

		protected override void Awake() {
			base.Awake();
		}

		void Update() {

		}

		public virtual void Init()
		{
			// Must run once before Show so the list panel has this view as its parent.
			eventsCampaignPanel.Init(this);
		}

		public void Show(EventsViewParams viewParams)
		{
			gameObject.SetActive(true);
			Populate(viewParams);

			// The badge is set after Populate so it reflects the freshly populated state.
			homeButtonBadge.SetValue(playerService.GetHomeButtonBadgeValue(), true);
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}

		void Populate(EventsViewParams eventsViewParams) {
			currentEventsViewParams = eventsViewParams;

			showHudNavBackButtonSignal.Dispatch(true, "Events");

			// Populate the list of events
			eventsCampaignPanel.Populate();

			// Select the current viewing campaign if available otherwise select the daily campaign
			if(eventsViewParams.deeplinkEventDefinitionInfo != null) {
				// A deep-linked event takes priority over a deep-linked group, and the group over
				// showDaily. The comparison is exact and case-sensitive, so any other eventType
				// goes to the special tab.
				if(eventsViewParams.deeplinkEventDefinitionInfo.eventType.Equals("DAILY"))
					PopulateForDaily();
				else
					PopulateForSpecial();

				// The tab is chosen first so that showingDaily is correct when back navigation
				// later returns from this event.
				PopulateForEventMission(eventsViewParams.deeplinkEventDefinitionInfo);
			} else if (!string.IsNullOrEmpty(eventsViewParams.deepLinkGroup)) {
				if(eventsViewParams.deepLinkGroup.Equals("DAILY"))
					PopulateForDaily();
				else
					PopulateForSpecial();

			} else if(eventsViewParams.showDaily) {
				PopulateForDaily();
			} else {
				PopulateForSpecial();
			}
		}

		/// <summary>
		/// Clearing the open event makes OnPlayerModelUpdated refresh the list instead of mission
		/// details.
		/// </summary>
		void PopulateForDaily() {
			currentEventDefinitionInfo = null;
			eventMissionsPanel.Hide();
			eventsCampaignPanel.PopulateForDaily();
			eventsCampaignPanel.Show();

			// FTUE requirement
			ftueManagerService.SendTriggerForFtue(FtueSequenceData.TriggerNames.DailyEventsEntered);
		}

		void PopulateForSpecial() {
			currentEventDefinitionInfo = null;
			eventMissionsPanel.Hide();
			eventsCampaignPanel.PopulateForSpecial();
			eventsCampaignPanel.Show();

			// FTUE requirement
			ftueManagerService.SendTriggerForFtue(FtueSequenceData.TriggerNames.SpecialEventsEntered);

		}

		/// <summary>
		/// Storing the event in the params means a later Show with the same params object reopens
		/// this event.
		/// </summary>
		public void PopulateForEventMission(EventDefinitionInfo eventDefinitionInfo) {
			
			// FTUE requirement
			currentEventsViewParams.deeplinkEventDefinitionInfo = eventDefinitionInfo;
			currentEventDefinitionInfo = eventDefinitionInfo;

			eventsCampaignPanel.Hide();
			eventMissionsPanel.PopulateForEventMissionDetails(this, eventDefinitionInfo);
		}

		/// <summary>
		/// Returns false when it only went from an event's missions back to the list, and true when
		/// the whole view was hidden.
		/// </summary>
		public bool OnNavBackButtonTriggered() {
			ftueManagerService.SendTriggerForFtue(FtueSequenceData.TriggerNames.EventViewExited);

			// An active mission panel means an event is open, so back returns to whichever tab
			// showingDaily names.
			if(eventMissionsPanel.gameObject.activeSelf) {
				if(eventsCampaignPanel.showingDaily) {
					PopulateForDaily();
				} else {
					PopulateForSpecial();
				}
				return false;
			} else {
				Hide();
				return true;
			}
		}

		// called on player update call back
		public void OnPlayerModelUpdated() {
			// With no event open, the list is refreshed through the tab that is currently shown.
			if(currentEventDefinitionInfo != null) {
				// With an event open, its mission details are rebuilt instead of the list.
				eventMissionsPanel.PopulateForEventMissionDetails(this, currentEventDefinitionInfo);
			} else if(eventsCampaignPanel.showingDaily) {
				eventsCampaignPanel.PopulateForDaily();
			} else {
				eventsCampaignPanel.PopulateForSpecial();
			}
		}

		public void OnHomeBtn()
		{
			// During the mandatory tutorial flow, the home button works only when it is the
			// highlighted element.
			if (ftueManagerService.IsInMandatoryFlowPhase())
			{
				FtueSequenceStepHighlight.HighlightElements highlightedElement = ftueManagerService.GetHighlightedElement();
				if(highlightedElement != FtueSequenceStepHighlight.HighlightElements.Hud_HomeButton)
					return;
			}

			AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Dismiss);
			homeButtonTriggered.Dispatch();
		}

		public void OnNavBackBtn()
		{
			//! FTUE : block user from progressing back
			if (ftueManagerService.IsInMandatoryFlowPhase()) {return;}

			AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Dismiss);
			navBackButtonTriggered.Dispatch(true);
		}

	}
}
