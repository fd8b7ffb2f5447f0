/*
 * Builds and runs the mission list panel for one event. PopulateForEventMissionDetails sets up
 * three tab buttons, rebuilds one item per mission in the event's campaign, then switches every
 * item to its details view. The tab handlers call Show methods, which put every item into the same
 * view. While the panel is active, Update checks about once a second whether the event is still
 * active and goes back through the parent view if it is not. Populate must run first, because
 * Update reads the parent view and the event info that it stores.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle
{
	public class EventMissionsPanelOrg : MonoBehaviour
	{
		[SerializeField] private Transform contentParent = null;
		[SerializeField] private EventMissionItemOrg eventMissionItemOrgPrefab = null;

		[SerializeField] private TabItemOrg detailsBtn = null;
		[SerializeField] private TabItemOrg rewardsBtn = null;
		[SerializeField] private TabItemOrg requiredUnitsBtn = null;

		/// <summary>
		/// Holds the items created by the last populate call, so the Show methods reach those items
		/// without searching contentParent.
		/// </summary>
		private List<EventMissionItemOrg> eventMissionItemOrgList = new List<EventMissionItemOrg>();

		private EventsView parentEventsView;
		private EventDefinitionInfo eventDefinitionInfo;

		/// <summary>
		/// Counts down the seconds to the next expiry check; it starts at zero, so the first Update
		/// checks at once.
		/// </summary>
		private float updateTimer;

		public void PopulateForEventMissionDetails(EventsView parentView, EventDefinitionInfo edi)
		{
			TabItemOrgParams eventMissionsTabParams = new TabItemOrgParams();
			eventMissionsTabParams.isInteractable = true;
			eventMissionsTabParams.isActive = true;
			eventMissionsTabParams.label = LocalizationManager.GetInstance().GetString("kLang_Events.Details");
			eventMissionsTabParams.selectedTextColor = MonocleGameConstants.UI_SELECTED_TABS_COLOR;
			eventMissionsTabParams.unselectedTextColor = MonocleGameConstants.UI_UNSELECTED_TABS_COLOR;
			eventMissionsTabParams.badgeValue = 0;
			eventMissionsTabParams.showArrows = false;
			
			detailsBtn.Populate(eventMissionsTabParams);

			eventMissionsTabParams = new TabItemOrgParams();
			eventMissionsTabParams.isInteractable = true;
			eventMissionsTabParams.isActive = true;
			eventMissionsTabParams.label = LocalizationManager.GetInstance().GetString("kLang_Events.PossibleRewards");
			eventMissionsTabParams.selectedTextColor = MonocleGameConstants.UI_SELECTED_TABS_COLOR;
			eventMissionsTabParams.unselectedTextColor = MonocleGameConstants.UI_UNSELECTED_TABS_COLOR;
			eventMissionsTabParams.badgeValue = 0;
			eventMissionsTabParams.showArrows = false;
			
			rewardsBtn.Populate(eventMissionsTabParams);
			
			eventMissionsTabParams = new TabItemOrgParams();
			eventMissionsTabParams.isInteractable = true;
			eventMissionsTabParams.isActive = true;
			eventMissionsTabParams.label = LocalizationManager.GetInstance().GetString("kLang_Events.RequiredUnits");
			eventMissionsTabParams.selectedTextColor = MonocleGameConstants.UI_SELECTED_TABS_COLOR;
			eventMissionsTabParams.unselectedTextColor = MonocleGameConstants.UI_UNSELECTED_TABS_COLOR;
			eventMissionsTabParams.badgeValue = 0;
			eventMissionsTabParams.showArrows = false;
			
			requiredUnitsBtn.Populate(eventMissionsTabParams);
			
			// Details starts selected, to match the ShowDetails call at the end of this method.
			detailsBtn.SetSelected(true);
			rewardsBtn.SetSelected(false);
			requiredUnitsBtn.SetSelected(false);

			this.gameObject.SetActive(true);

			parentEventsView = parentView;
			eventDefinitionInfo = edi;

			//clear out all children
			for (int i = 0; i < contentParent.childCount; i++)
			{
				// Destroy takes effect at the end of the frame, so childCount does not shrink
				// during the loop and every old child is reached.
				GameObject.Destroy(contentParent.GetChild(i).gameObject);
			}

			// Drops references to the destroyed items so the Show methods only touch the items
			// built below.
			eventMissionItemOrgList.Clear();

			IEnumerable<MissionDefinitionInfo> missions = parentEventsView.campaignsService.GetAllMissions(eventDefinitionInfo.campaignID);

			foreach (MissionDefinitionInfo mdi in missions)
			{
				EventMissionItemOrg emi = GameObject.Instantiate(eventMissionItemOrgPrefab, contentParent);
				emi.transform.localScale = Vector3.one;
				emi.PopulateForMissionItem(parentEventsView, mdi);

				eventMissionItemOrgList.Add(emi);
			}

			ShowDetails();
		}

		public void Update()
		{
			updateTimer -= Time.deltaTime;

			//while on this screen, check every so often to see if the event has expired
			if (updateTimer <= 0)
			{
				// Resets the countdown before the check runs; at about 0.016 seconds per frame,
				// this leaves roughly 60 frames between checks.
				updateTimer = 1f;

				if(!parentEventsView.eventDefinitionsService.IsEventActive(eventDefinitionInfo))
				{
					parentEventsView.OnNavBackBtn();
				}
			}
		}

		public void Hide()
		{
			this.gameObject.SetActive(false);
		}

		//===============================
		// INTERFACE
		//===============================
		public void OnDetailsButton()
		{
			ShowDetails();
		}

		public void OnRewardsButton()
		{
			ShowRewards();
		}

		public void OnRequiredUnitsButton()
		{
			ShowRequiredUnits();
		}

		/// <summary>
		/// Changes only the items' views; it does not change which tab button shows as selected.
		/// </summary>
		public void ShowDetails()
		{
			foreach (EventMissionItemOrg emi in eventMissionItemOrgList)
			{
				emi.ShowDetails();
			}
		}

		public void ShowRewards()
		{
			foreach (EventMissionItemOrg emi in eventMissionItemOrgList)
			{
				emi.ShowRewards();
			}
		}

		public void ShowRequiredUnits()
		{
			foreach (EventMissionItemOrg emi in eventMissionItemOrgList)
			{
				emi.ShowRequiredUnits();
			}
		}
	}
}
