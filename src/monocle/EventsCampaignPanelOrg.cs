/*
 * Builds and filters the scrolling list of event cards for the daily and special tabs of the
 * events screen. Init must run first: it links the panel to its owning EventsView and creates a
 * pool of card objects. Populate returns every card to the pool, then fetches one card per daily
 * event and per displayable special event, keyed by eventID. PopulateForDaily and
 * PopulateForSpecial only show or hide those cards and toggle the empty-list label. Tapping a card
 * either opens the event's missions through the parent view or shows a rewards popup.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;
using jalvabex.prirovex.sharedcomponents.audiomanager;
using jalvabex.prirovex.sharedcomponents.popupmanager;
using jalvabex.prirovex.sharedcomponents.core;
using TMPro;
using UnityEngine.UI;
using Vectrosity;

#pragma warning disable 109  // disable "new hides property warning"

namespace jalvabex.prirovex.monocle {
	public class EventsCampaignPanelOrg : MonoBehaviour {
		[SerializeField] private Transform contentParent;
		[SerializeField] private EventItemOrg eventItemOrgPrefab;
		[SerializeField] private TMP_Text noEventsLabel;
		[SerializeField] private ScrollRect scrollRect;
		[SerializeField] private MonocleButtonGroup buttonGroup;
		[SerializeField] private MonocleButtonGroupItem dailyButton;
		[SerializeField] private MonocleButtonGroupItem specialButton;

		/// <summary>
		/// Set by Init and read by almost every method. RefreshBadges is the only method that
		/// checks it for null.
		/// </summary>
		private EventsView parentEventsView;
		private EventItemOrgParams eventItemOrgParams;
		private GameObjectPool eventItemOrgPool;
		/// <summary>
		/// Both dictionaries are keyed by eventID, so event IDs must be unique within each list or
		/// Add throws.
		/// </summary>
		private Dictionary<string, EventItemOrg> dailyEventItemsList = new Dictionary<string, EventItemOrg>();
		private Dictionary<string, EventItemOrg> specialEventItemsList = new Dictionary<string, EventItemOrg>();
		/// <summary>
		/// Read by EventsView to decide which tab to restore after leaving an event's mission
		/// panel.
		/// </summary>
		public bool showingDaily = true;

		public void Init(EventsView parentView) {
			parentEventsView = parentView;

			// remove any created prefab (in case it's duplicated as the view itself)
			for (var i = 0; i < contentParent.childCount; ++i)
				GameObject.Destroy(contentParent.GetChild(i).gameObject);

			// The pool is built from the card prefab and parents its objects under contentParent.
			eventItemOrgPool = new GameObjectPool(eventItemOrgPrefab.gameObject, 10, contentParent);
		}

		public void Populate()
		{
			// Every card from the last call is hidden and given back to the pool before the
			// dictionaries are cleared, so repeated calls reuse objects instead of piling up new
			// ones.
			foreach(var item in dailyEventItemsList)
			{
				item.Value.gameObject.SetActive(false);
				eventItemOrgPool.Push(item.Value);
			}
			foreach(var item in specialEventItemsList)
			{
				item.Value.gameObject.SetActive(false);
				eventItemOrgPool.Push(item.Value);
			}

			dailyEventItemsList.Clear();
			ReadOnlyCollection<EventDefinitionInfo> limitedTypeEventsList = parentEventsView.eventDefinitionsService.GetDailyEvents();
			for(int i=0; i < limitedTypeEventsList.Count; i++) {
				EventDefinitionInfo eventDefinitionInfo = limitedTypeEventsList[i];
				CampaignDefinitionInfo campaignDefinitionInfo = parentEventsView.campaignsService.GetCampaign(eventDefinitionInfo.campaignID);

				EventItemOrg limitedTypeEventItem = null;
				// Scale is reset after Pop because a recycled card may carry the scale it had
				// before.
				limitedTypeEventItem = eventItemOrgPool.Pop<EventItemOrg>(true);
				limitedTypeEventItem.transform.localScale = Vector3.one;

				// Recycled cards keep the listeners from their last use, so each one is cleared
				// before the new event's handler is added. Otherwise one tap would open several
				// events.
				limitedTypeEventItem.selectButton.onClick.RemoveAllListeners();
				// eventDefinitionInfo is declared inside the loop, so each lambda captures its own
				// event and not the loop's last one.
				limitedTypeEventItem.selectButton.onClick.AddListener(() => { OnEventSelected(eventDefinitionInfo); });
				limitedTypeEventItem.inactiveEventButton.onClick.RemoveAllListeners();
				limitedTypeEventItem.inactiveEventButton.onClick.AddListener(() => { OnEventSelected(eventDefinitionInfo); });
				// Active events go to index 0, so later active events end up ahead of earlier
				// ones: active A then active B gives the order B, A. Inactive ones go to index 99,
				// toward the end.
				if(parentEventsView.eventDefinitionsService.IsEventActive(eventDefinitionInfo))
					limitedTypeEventItem.transform.SetSiblingIndex(0);
				else
					limitedTypeEventItem.transform.SetSiblingIndex(99);
				
				dailyEventItemsList.Add(eventDefinitionInfo.eventID, limitedTypeEventItem);

				// A new params object is made for each card, so cards never share one instance
				// through the reused field.
				eventItemOrgParams = new EventItemOrgParams();
				eventItemOrgParams.campaignDefinitionInfo = campaignDefinitionInfo;
				eventItemOrgParams.eventDefinitionInfo = eventDefinitionInfo;
				eventItemOrgParams.eventDefinitionsService = parentEventsView.eventDefinitionsService;
				eventItemOrgParams.playerService = parentEventsView.playerService;
				eventItemOrgParams.assetsMgtService = parentEventsView.assetsMgtService;
				eventItemOrgParams.timeService = parentEventsView.timeService;

				limitedTypeEventItem.Populate(eventItemOrgParams);
			}


			specialEventItemsList.Clear();
			ReadOnlyCollection<EventDefinitionInfo> specialTypeEventsList = parentEventsView.eventDefinitionsService.GetSpecialEvents();
			for (int i = 0; i < specialTypeEventsList.Count; i++)
			{
				EventDefinitionInfo eventDefinitionInfo = specialTypeEventsList[i];
				// Only display specialEventItems with a week day or if their preview has started
				bool shouldDisplayEventItem = false;
				// Weekday events always get a card. Any other special event needs its preview
				// started and must not yet have ended.
				if (eventDefinitionInfo.IsDayOfWeekEvent())
					shouldDisplayEventItem = true;
				else if (parentEventsView.eventDefinitionsService.HasEventStartedPreview(eventDefinitionInfo) && !parentEventsView.eventDefinitionsService.HasEventEnded(eventDefinitionInfo))
					shouldDisplayEventItem = true;

				// Avoids the rest of the references here if no show event was selected
				if (!shouldDisplayEventItem)
					continue;

				CampaignDefinitionInfo campaignDefinitionInfo = parentEventsView.campaignsService.GetCampaign(eventDefinitionInfo.campaignID);
				// A special event with an unknown campaign is logged and skipped before any pooled
				// card is taken.
				if(campaignDefinitionInfo == null) {
					Debug.LogError(eventDefinitionInfo.eventID + " references unknown campaignID:" + eventDefinitionInfo.campaignID);
					continue;
				}

				EventItemOrg etemPrefab = null;
				etemPrefab = eventItemOrgPool.Pop<EventItemOrg>(true);
				etemPrefab.transform.localScale = Vector3.one;

				etemPrefab.selectButton.onClick.RemoveAllListeners();
				etemPrefab.selectButton.onClick.AddListener(() =>                                             { OnEventSelected(eventDefinitionInfo); });
				etemPrefab.inactiveEventButton.onClick.RemoveAllListeners();
				etemPrefab.inactiveEventButton.onClick.AddListener(() =>                                      { OnEventSelected(eventDefinitionInfo); });
				if(parentEventsView.eventDefinitionsService.IsEventActive(eventDefinitionInfo))
					etemPrefab.transform.SetSiblingIndex(0);
				else
					etemPrefab.transform.SetSiblingIndex(99);

				specialEventItemsList.Add(eventDefinitionInfo.eventID, etemPrefab);

				eventItemOrgParams = new EventItemOrgParams();
				eventItemOrgParams.campaignDefinitionInfo = campaignDefinitionInfo;
				eventItemOrgParams.eventDefinitionInfo = eventDefinitionInfo;
				eventItemOrgParams.assetsMgtService = parentEventsView.assetsMgtService;
				eventItemOrgParams.playerService = parentEventsView.playerService;
				eventItemOrgParams.eventDefinitionsService = parentEventsView.eventDefinitionsService;
				eventItemOrgParams.timeService = parentEventsView.timeService;

				etemPrefab.Populate(eventItemOrgParams);
			}
			// This is assignment, not +=, so calling Populate more than once still leaves one
			// handler.
			buttonGroup.OnButtonGroupItemSelected = OnTabSelected;

			RefreshBadges();
		}

		/// <summary>
		/// Selection 0 means the daily tab. Any other value opens the special tab.
		/// </summary>
		public void OnTabSelected(int selection)
        {
			
			AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Click);
			if (selection == 0)
			{
				PopulateForDaily();
			}
			else
			{
				PopulateForSpecial();
			}

			// Scrolls back to the start, since the new tab's cards differ from the ones the old
			// position pointed at.
			scrollRect.horizontalNormalizedPosition = 0;
			parentEventsView.ftueManagerService.SendTriggerForFtue(FtueSequenceData.TriggerNames.AnyNavigationEvent);
		}

		public void RefreshBadges()
        {
			// Before Init has set the parent view there are no services to ask, so nothing
			// happens.
			if (parentEventsView != null)
			{
				dailyButton.SetBadgeValue(parentEventsView.playerService.GetDailyEventsBadgeValue());
				specialButton.SetBadgeValue(parentEventsView.playerService.GetSpecialEventsBadgeValue());
			}
        }

		public void PopulateForDaily()
		{
			RefreshBadges();
			buttonGroup.SetSelection(0);
			showingDaily = true;
			int visibleCount = 0;
			// Every daily card built by Populate counts as visible. The empty label shows only
			// when Populate made no daily cards.
			foreach(var item in dailyEventItemsList) {
				visibleCount++;
				item.Value.Show();
			}
			foreach(var item in specialEventItemsList) {
				item.Value.Hide();
			}
			noEventsLabel.gameObject.SetActive(visibleCount == 0);
		}


		public void PopulateForSpecial()
		{
			RefreshBadges();
			buttonGroup.SetSelection(1);
			showingDaily = false;
			int visibleCount = 0;

			foreach(var item in dailyEventItemsList) {
				item.Value.Hide();
			}

			foreach(var item in specialEventItemsList) {
				
				// A second filter on top of the one in Populate: a special card is shown only if
				// its event's preview has started or the event is active.
				EventDefinitionInfo eventDefinitionInfo = item.Value.currentEventDefinitionInfo;

				if(parentEventsView.eventDefinitionsService.HasEventStartedPreview(eventDefinitionInfo) || parentEventsView.eventDefinitionsService.IsEventActive(eventDefinitionInfo)){
					visibleCount++;
					item.Value.Show();
				}
				else {
					item.Value.Hide();
				}
			}
			noEventsLabel.gameObject.SetActive(visibleCount == 0);
		}

		public void Hide() {
			gameObject.SetActive(false);
		}

		public void Show() {
			gameObject.SetActive(true);
		}

		/// <summary>
		/// Active events open the mission details in the parent view. Inactive ones only show the
		/// rewards the event could give.
		/// </summary>
		public void OnEventSelected(EventDefinitionInfo eventDefinitionInfo)
		{
			parentEventsView.ftueManagerService.SendTriggerForFtue(FtueSequenceData.TriggerNames.EventViewExited);
			AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Click);
			
			if (parentEventsView.eventDefinitionsService.IsEventActive(eventDefinitionInfo))
			{
				parentEventsView.PopulateForEventMission(eventDefinitionInfo);
			}
			else 
			{
				MissionRewardsPopupViewParams missionRewardsPopupViewParams = new MissionRewardsPopupViewParams();
				missionRewardsPopupViewParams.itemsAmountsList = parentEventsView.eventDefinitionsService.GetPossibleRewardsForEvent(eventDefinitionInfo);
				parentEventsView.showMissionRewardsPopupViewSignal.Dispatch(missionRewardsPopupViewParams);
			}
		}

		/// <summary>
		/// Unlike OnTabSelected, these buttons call the tab refresh directly, with no click sound,
		/// scroll reset or FTUE navigation trigger.
		/// </summary>
		public void OnDailyButton()
        {
			Debug.Log("OnDailyButton+++");
			PopulateForDaily();
		}

		public void OnSpecialButton()
        {
			PopulateForSpecial();
		}

	}
}
