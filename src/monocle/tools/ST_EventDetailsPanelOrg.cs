/*
 * Edits one event definition in place through a Unity panel. InitialPopulate fills the campaign
 * and type dropdowns and clears the inputs. PopulateForEvent then loads an event and opens either
 * weekday mode or calendar mode. The two modes exclude each other: entering one nulls the other's
 * data. The listenForChanges flag stays off while the code itself writes to controls, so
 * OnAnyValueChanged copies back only user edits. Each date button opens the calendar picker with a
 * setter callback that stores the chosen date and refreshes the labels.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using jalvabex.prirovex.sharedcomponents.core;
using UnityEngine;
using UnityEngine.UI;

namespace jalvabex.prirovex.monocle.tools
{
	public class ST_EventDetailsPanelOrg : MonoBehaviour
	{
		[SerializeField]
		InputField eventIdInput;

		[SerializeField]
		Dropdown campaignDropdown;

		[SerializeField] Dropdown typeDropdown;

		[SerializeField]
		InputField imageBundleInput;

		[SerializeField]
		InputField imageNameInput;

		[SerializeField]
		Image daysButtonImage;

		[SerializeField]
		Image calendarButtonImage;

		[SerializeField]
		GameObject daysPanel;

		[SerializeField]
		GameObject calendarPanel;

		[SerializeField]
		Text previewLabel;

		[SerializeField]
		Text startLabel;

		[SerializeField]
		Text endLabel;

		[SerializeField]
		Text summaryLabel;

		[SerializeField]
		Toggle[] dayToggles;

		[SerializeField]
		ST_CalendarSelectPanelOrg calendarSelectPanel;

		/// <summary>
		/// Set by PopulateForEvent; every button and change handler dereferences it, so it must be
		/// set before any of them run.
		/// </summary>
		EventDefinitionInfo selectedEventDefinitionInfo;

		TimeService timeService;

		ST_MainView parentMainView;

		/// <summary>
		/// False while code writes to controls, so the change events those writes raise are not
		/// copied back into the event mid-update.
		/// </summary>
		bool listenForChanges;

		/// <summary>
		/// Campaigns in dropdown order: entry i backs option i, which turns the dropdown value back
		/// into a campaign id.
		/// </summary>
		List<CampaignDefinitionInfo> campaignsInDropdown = new List<CampaignDefinitionInfo>();

		public void InitialPopulate(ST_MainView parentView, CampaignsService cs, TimeService ts)
		{
			listenForChanges = false;
			parentMainView = parentView;
			timeService = ts;
			campaignDropdown.ClearOptions();
			campaignsInDropdown.Clear();
			var list = new List<string>();
			IEnumerable<CampaignDefinitionInfo> campaigns = cs.GetCampaigns();
			foreach (CampaignDefinitionInfo campaignDef in campaigns)
			{
				// Campaigns c1 and c2 are left out of the dropdown and out of campaignsInDropdown.
				if (!campaignDef.id.Equals("c1") && !campaignDef.id.Equals("c2"))
				{
					// Each label is the id followed by its localized name in parentheses, such as
					// "c3 (Name)".
					list.Add(campaignDef.id + " (" + LocalizationManager.GetInstance().GetString(CampaignsService.GetLocKeyForCampaign(campaignDef)) + ")");
					campaignsInDropdown.Add(campaignDef);
				}
			}
			campaignDropdown.AddOptions(list);
			typeDropdown.ClearOptions();
			var list2 = new List<string>();
			list2.Add("DAILY");
			list2.Add("SPECIAL");
			// These texts are matched against eventType in PopulateForEvent and copied back in
			// OnAnyValueChanged, so they must equal the stored type strings exactly.
			typeDropdown.AddOptions(list2);
			eventIdInput.text = string.Empty;
			imageBundleInput.text = string.Empty;
			imageNameInput.text = string.Empty;
			calendarSelectPanel.Hide();
		}

		public void PopulateForEvent(EventDefinitionInfo edi)
		{
			selectedEventDefinitionInfo = edi;

			// If no campaign matches, for example one of the excluded ids, the dropdown keeps its
			// current value.
			for (int i = 0; i < campaignsInDropdown.Count; ++i)
			{
				if (campaignsInDropdown[i].id.Equals(edi.campaignID))
				{
					campaignDropdown.value = i;
					break;
				}
			}

			// An unmatched eventType likewise leaves the type dropdown where it was.
			for (int j = 0; j < typeDropdown.options.Count; ++j)
			{
				if (edi.eventType.Equals(typeDropdown.options[j].text))
				{
					typeDropdown.value = j;
					break;
				}
			}

			eventIdInput.text = edi.eventID;
			imageBundleInput.text = edi.eventImageBundle;
			imageNameInput.text = edi.eventImage;
			// Determine if menu should show "Days" or "Calendar" panel as default - is the event all laid out already on the calendar
			if (edi.activeOnWeekdays != null && edi.activeOnWeekdays.Count > 0)
			{
				OnDaysButton();
			}
			else
			{
				// A null or empty weekday list leads to calendar mode, which sets the list to
				// null.
				OnCalendarButton();
			}
		}

		public void OnDaysButton()
		{
			// Switched off first: the toggle writes below raise change events that would otherwise
			// clear and rebuild activeOnWeekdays halfway through the loop.
			listenForChanges = false;
			daysButtonImage.color = Color.green;
			calendarButtonImage.color = Color.white;
			daysPanel.SetActive(true);
			calendarPanel.SetActive(false);
			// Be sure days exist - if starting with a blank slate, be sure to have a default value.
			if (selectedEventDefinitionInfo.activeOnWeekdays == null)
			{
				selectedEventDefinitionInfo.activeOnWeekdays = new List<int>();
				// Default to Sunday
				selectedEventDefinitionInfo.activeOnWeekdays.Add(7);
			}

			// Weekday mode drops all three calendar dates; calendar mode fills in defaults again
			// when it finds them missing.
			selectedEventDefinitionInfo.eventStart = null;
			selectedEventDefinitionInfo.previewStart = null;
			selectedEventDefinitionInfo.eventEnd = null;
			// Determine which toggles to turn on by going through the enabled days
			foreach (Toggle toggle in dayToggles)
			{
				toggle.isOn = false;
			}

			for (int i = 0; i < selectedEventDefinitionInfo.activeOnWeekdays.Count; ++i)
			{
				// Weekday values are 1-based, so Sunday (7) turns on dayToggles[6]; each value
				// must lie between 1 and dayToggles.Length.
				int index = selectedEventDefinitionInfo.activeOnWeekdays[i] - 1;
				dayToggles[index].isOn = true;
			}
			listenForChanges = true;
		}

		public void OnAnyValueChanged()
		{
			if (listenForChanges)
			{
				// Update toggle states or other changes manually made into the event info
				
				// Update selected Days
				if (selectedEventDefinitionInfo.activeOnWeekdays != null)
				{
					// The list is rebuilt from every toggle in order, so toggle i maps to day i+1.
					// When the list is null, as in calendar mode, the toggles are ignored.
					selectedEventDefinitionInfo.activeOnWeekdays.Clear();
					for (int i = 0; i < dayToggles.Length; ++i)
					{
						if (dayToggles[i].isOn)
						{
							selectedEventDefinitionInfo.activeOnWeekdays.Add(i + 1);
						}
					}
				}

				// Update eventID if modified (i.e. if same name, do absolutely nothing more - but if not, change and then also notify other views that the eventID values have changed)
				if (!string.IsNullOrEmpty(eventIdInput.text) && !eventIdInput.text.Equals(selectedEventDefinitionInfo.eventID))
				{
					// An empty input is skipped, so the event id cannot be cleared from this
					// field.
					selectedEventDefinitionInfo.eventID = eventIdInput.text;
					parentMainView.PopulateEventIdsDropdown();
				}

				// Copy campaign, type and image fields into the event
				if (campaignDropdown.value >= 0 && campaignDropdown.value < campaignsInDropdown.Count)
				{
					// The range checks skip the copy when there is no valid selection, such as
					// value 0 with an empty campaign list.
					selectedEventDefinitionInfo.campaignID = campaignsInDropdown[campaignDropdown.value].id;
				}
				if (typeDropdown.value >= 0 && typeDropdown.value < typeDropdown.options.Count)
				{
					selectedEventDefinitionInfo.eventType = typeDropdown.options[typeDropdown.value].text;
				}
				// Image fields are copied every time, so empty inputs clear them on the event.
				selectedEventDefinitionInfo.eventImageBundle = imageBundleInput.text;
				selectedEventDefinitionInfo.eventImage = imageNameInput.text;
			}
		}

		public void OnSetPreviewDateButton()
		{
			// Opens the picker at the current preview date, which may be null, with SetPreviewDate
			// as the callback for the chosen date.
			DateTime? eventPreview = selectedEventDefinitionInfo.GetEventPreview();
			calendarSelectPanel.Show(eventPreview, SetPreviewDate);
		}

		public void SetPreviewDate(DateTime newDateTime)
		{
			// The labels refresh right after each set, so the summary's order check sees the new
			// date.
			selectedEventDefinitionInfo.SetEventPreview(newDateTime);
			UpdateCalendarText();
		}

		public void OnSetStartDateButton()
		{
			// Same pattern as the preview button, for the start date.
			DateTime? eventStart = selectedEventDefinitionInfo.GetEventStart();
			calendarSelectPanel.Show(eventStart, SetStartDate);
		}

		public void SetStartDate(DateTime newDateTime)
		{
			selectedEventDefinitionInfo.SetEventStart(newDateTime);
			UpdateCalendarText();
		}

		public void OnSetEndDateButton()
		{
			// Same pattern again, for the end date.
			DateTime? eventEnd = selectedEventDefinitionInfo.GetEventEnd();
			calendarSelectPanel.Show(eventEnd, SetEndDate);
		}

		public void SetEndDate(DateTime newDateTime)
		{
			selectedEventDefinitionInfo.SetEventEnd(newDateTime);
			UpdateCalendarText();
		}

		public void OnCalendarButton()
		{
			// Kept off while defaults are written, as in OnDaysButton.
			listenForChanges = false;
			daysButtonImage.color = Color.white;
			calendarButtonImage.color = Color.green;
			daysPanel.SetActive(false);
			calendarPanel.SetActive(true);
			// Delete all days that had been specified
			selectedEventDefinitionInfo.activeOnWeekdays = null;
			DateTime? previewStart = selectedEventDefinitionInfo.GetEventPreview();
			DateTime? start = selectedEventDefinitionInfo.GetEventStart();
			DateTime? end = selectedEventDefinitionInfo.GetEventEnd();
			// Defaults apply only when at least one date is missing; an event with all three set
			// keeps them.
			if (!previewStart.HasValue || !start.HasValue || !end.HasValue)
			{
				// Set the described values to whatever will internally be calculated at some point in the game
				// Tomorrow at 00:00 (midnight)
				DateTime time = timeService.s.time.AddDays(1.0).Date;
				// Dates are stored as invariant "s" strings (yyyy-MM-ddTHH:mm:ss). If the current
				// time is day D at 15:30, preview becomes D+1 00:00.
				selectedEventDefinitionInfo.previewStart = time.ToString("s", CultureInfo.InvariantCulture);

				// Run for 2 days starting the day after tomorrow
				selectedEventDefinitionInfo.eventStart = time.AddDays(1.0).ToString("s", CultureInfo.InvariantCulture);
				// Continuing the example, start is D+2 00:00 and end is D+4 00:00: a 1-day preview
				// and a 2-day event.
				selectedEventDefinitionInfo.eventEnd = time.AddDays(3.0).ToString("s", CultureInfo.InvariantCulture);
			}

			UpdateCalendarText();
			listenForChanges = true;
		}

		public void UpdateCalendarText()
		{
			DateTime? eventPreview = selectedEventDefinitionInfo.GetEventPreview();
			DateTime? eventStart = selectedEventDefinitionInfo.GetEventStart();
			DateTime? eventEnd = selectedEventDefinitionInfo.GetEventEnd();
			// Nullable ToString yields an empty string for a missing date.
			previewLabel.text = eventPreview.ToString();
			startLabel.text = eventStart.ToString();
			endLabel.text = eventEnd.ToString();
			summaryLabel.text = string.Empty;
			// Reading Value throws if a date is missing, so this needs all three dates set, as
			// OnCalendarButton ensures before it calls here.
			TimeSpan timeSpan = selectedEventDefinitionInfo.GetEventStart().Value - selectedEventDefinitionInfo.GetEventPreview().Value;
			Text text = summaryLabel;
			// A span of 1 day 6 hours 5 minutes prints "1d 6h 05m"; only minutes are padded to two
			// digits.
			text.text = text.text + "Preview Duration:" + string.Format("{0:D1}d {1:D1}h {2:D2}m", timeSpan.Days, timeSpan.Hours, timeSpan.Minutes);
			TimeSpan timeSpan2 = selectedEventDefinitionInfo.GetEventEnd().Value - selectedEventDefinitionInfo.GetEventStart().Value;
			Text text2 = summaryLabel;
			text2.text = text2.text + "\nEvent Duration:" + string.Format("{0:D1}d {1:D1}h {2:D2}m", timeSpan2.Days, timeSpan2.Hours, timeSpan2.Minutes);
			// Red flags a preview that starts after the event or an end that comes before the
			// start.
			if (timeSpan.TotalSeconds < 0.0 || timeSpan2.TotalSeconds < 0.0)
			{
				summaryLabel.color = Color.red;
			}
			else
			{
				summaryLabel.color = Color.white;
			}
		}
	}
}
