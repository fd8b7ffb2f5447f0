/*
 * A Strange view that lists every defined event ID in a dropdown and shows the selected event's
 * details in a child panel. Show activates the object, fills the dropdown, initializes the panel
 * with the view and the campaign and time services, then fills the panel for the current
 * selection. OnCampaignChanged refills the panel for the same selection. Export sends a signal
 * carrying a callback that re-runs setup.
 */
using jalvabex.prirovex.sharedcomponents.core;
using strange.extensions.mediation.impl;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;
using UnityEngine.UI;

namespace jalvabex.prirovex.monocle.tools
{
	public class ST_MainView : View
	{
		[SerializeField]
		private Dropdown eventIdsDropdown;

		[SerializeField]
		private ST_EventDetailsPanelOrg eventDetailsPanelOrg;

		[Inject]
		public ST_ExportJsonSignal<ST_ExportJsonParams> exportJsonSignal
		{
			get;
			set;
		}

		[Inject]
		public SetupSignal setupSignal
		{
			get;
			set;
		}

		[Inject]
		public CampaignsService campaignsService
		{
			get;
			set;
		}

		[Inject]
		public TimeService timeService
		{
			get;
			set;
		}

		[Inject]
		public EventDefinitionsService eventDefinitionsService
		{
			get;
			set;
		}

		/// <summary>
		/// Starts hidden, so nothing is filled in until Show is called.
		/// </summary>
		public virtual void Init()
		{
			Hide();
		}

		public void Show(IViewParams viewParams)
		{
			base.gameObject.SetActive(true);
			// The dropdown must be filled before PopulateforEvent reads its selected index, and
			// the panel is initialized before it gets an event.
			PopulateEventIdsDropdown();
			eventDetailsPanelOrg.InitialPopulate(this, campaignsService, timeService);
			PopulateforEvent();
		}

		public void Hide()
		{
			base.gameObject.SetActive(false);
		}

		public void PopulateEventIdsDropdown()
		{
			// Clearing first keeps repeated Show calls from stacking duplicate IDs.
			eventIdsDropdown.ClearOptions();
			List<string> list = new List<string>();
			ReadOnlyCollection<EventDefinitionInfo> allEvents = eventDefinitionsService.GetAllEvents();
			foreach (EventDefinitionInfo item in allEvents)
			{
				list.Add(item.eventID);
			}
			eventIdsDropdown.AddOptions(list);
		}

		public void OnCampaignChanged()
		{
			PopulateforEvent();
		}

		private void PopulateforEvent()
		{
			// This indexes options by the dropdown value, so if no events are defined there is
			// nothing to show.
			if (eventIdsDropdown.options.Count == 0)
			{
				return;
			}
			// The value is the selected index; with three options and value 1, the second event ID
			// is looked up.
			string text = eventIdsDropdown.options[eventIdsDropdown.value].text;
			EventDefinitionInfo eventDefinition = eventDefinitionsService.GetEventDefinition(text);
			if (eventDefinition != null)
			{
				eventDetailsPanelOrg.PopulateForEvent(eventDefinition);
			}
			else
			{
				Debug.LogError("Failed to find event definition for " + text);
			}
		}

		public void OnExportButton()
		{
			ST_ExportJsonParams sT_ExportJsonParams = new ST_ExportJsonParams();
			// Whoever handles the signal receives this callback; OnExportSuccess runs only if that
			// handler invokes it.
			sT_ExportJsonParams.callback = OnExportSuccess;
			exportJsonSignal.Dispatch(sT_ExportJsonParams);
		}

		public void OnExportSuccess()
		{
			Debug.Log("OnExportSuccess");
			// Reloads the written schedule, as the campaign tool's export does.
			setupSignal.Dispatch();
		}
	}
}
