/*
 * Holds an event schedule parsed from JSON and answers questions about it: which events exist,
 * which are daily or special, which are active now, and how missions and rewards relate to events.
 * Read, or the model setter, must supply a model first, because every query walks
 * eventDefintionModel.eventSchedule and would throw on a null model. Timing checks compare an
 * event's start, end and preview times with the time read from timeService.s, while weekday-based
 * events ignore those times. Mission queries ask campaignsService for each event's missions by
 * campaignID. Reward queries pass each mission's loot tables through sharedLootService.ParseTable
 * and collect per-item minimum and maximum quantities.
 */
using System.Collections.Generic;
using jalvabex.prirovex.monocle.server.Requests;
using System.Collections.ObjectModel;
using LitJson;
using UnityEngine;

namespace jalvabex.prirovex.monocle
{
	public class EventDefinitionsService
	{
		/// <summary>
		/// Set by Read alongside the model.
		/// </summary>
		protected string version;

		public EventDefinitionsService()
		{
		}

		public EventDefinitionModel eventDefintionModel
		{
			get;
			set;
		}

		[Inject]
		public jalvabex.prirovex.sharedcomponents.core.TimeService timeService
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
		public jalvabex.prirovex.sharedcomponents.core.IServerService serverService
		{
			get;
			set;
		}

		[Inject]
		public SharedLootService sharedLootService
		{
			get;
			set;
		}

		/// <summary>
		/// Replaces the whole model on each call, so results from earlier queries may no longer
		/// match the schedule.
		/// </summary>
		public void Read(string json, string newVersion)
		{
			eventDefintionModel = JsonMapper.ToObject<EventDefinitionModel>(json);
			version = newVersion;
		}
			
		public ReadOnlyCollection<EventDefinitionInfo> GetAllEvents()
		{
			return eventDefintionModel.eventSchedule.AsReadOnly();
		}

		/// <summary>
		/// Returns the first event with a matching ID in schedule order, or null when none matches.
		/// </summary>
		public EventDefinitionInfo GetEventDefinition(string eventID)
		{
			for(int i = 0; i < eventDefintionModel.eventSchedule.Count; i++)
			{
				EventDefinitionInfo eventDefinitionInfo = eventDefintionModel.eventSchedule [i];

				if (eventDefinitionInfo.eventID.Equals(eventID))
				{
					return eventDefinitionInfo;
				}
			}

			return null;
		}

		/// <summary>
		/// The comparator sorts active events before inactive ones: bool.CompareTo ranks false
		/// below true, and comparing y to x reverses that order. List.Sort is not stable, so
		/// schedule order among equally active events is not guaranteed.
		/// </summary>
		public ReadOnlyCollection<EventDefinitionInfo> GetDailyEvents()
		{
			List<EventDefinitionInfo> dailyEvents = new List<EventDefinitionInfo>();

			for(int i = 0; i < eventDefintionModel.eventSchedule.Count; i++)
			{
				EventDefinitionInfo eventDefinitionInfo = eventDefintionModel.eventSchedule [i];

				if (eventDefinitionInfo.eventType.Equals("DAILY"))
				{
					dailyEvents.Add(eventDefinitionInfo);
				}
			}

			dailyEvents.Sort(delegate(EventDefinitionInfo x, EventDefinitionInfo y)
			{
				return IsEventActive(y).CompareTo(IsEventActive(x));
			});

			return dailyEvents.AsReadOnly();
		}

		/// <summary>
		/// Same filtering and active-first sort as GetDailyEvents, for the "SPECIAL" type.
		/// </summary>
		public ReadOnlyCollection<EventDefinitionInfo> GetSpecialEvents()
		{
			List<EventDefinitionInfo> dailyEvents = new List<EventDefinitionInfo>();

			for(int i = 0; i < eventDefintionModel.eventSchedule.Count; i++)
			{
				EventDefinitionInfo eventDefinitionInfo = eventDefintionModel.eventSchedule [i];

				if (eventDefinitionInfo.eventType.Equals("SPECIAL"))
				{
					dailyEvents.Add(eventDefinitionInfo);
				}
			}

			dailyEvents.Sort(delegate(EventDefinitionInfo x, EventDefinitionInfo y)
			{
				return IsEventActive(y).CompareTo(IsEventActive(x));
			});

			return dailyEvents.AsReadOnly();
		}

		/// <summary>
		/// Keeps scanning later events when a matching event is inactive, so a mission shared by
		/// several events resolves to the first active one.
		/// </summary>
		public EventDefinitionInfo GetActiveEventUsingMission(string missionID)
		{
			for (int i = 0; i < eventDefintionModel.eventSchedule.Count; i++)
			{
				EventDefinitionInfo eventDefinitionInfo = eventDefintionModel.eventSchedule [i];

				IEnumerable<MissionDefinitionInfo> missions = campaignsService.GetAllMissions(eventDefinitionInfo.campaignID);

				foreach(MissionDefinitionInfo missionDefinitionInfo in missions)
				{
					if (missionDefinitionInfo.id.Equals(missionID) && IsEventActive(eventDefinitionInfo))
					{
						return eventDefinitionInfo;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Only the first event in schedule order whose campaign contains the mission decides the
		/// result: locked when that event is inactive, unlocked when it is active. A mission in no
		/// event's campaign is never locked.
		/// </summary>
		public bool IsMissionLockedByEvent(string missionID)
		{
			for (int i = 0; i < eventDefintionModel.eventSchedule.Count; i++)
			{
				EventDefinitionInfo eventDefinitionInfo = eventDefintionModel.eventSchedule [i];

				IEnumerable<MissionDefinitionInfo> missions = campaignsService.GetAllMissions(eventDefinitionInfo.campaignID);

				foreach(MissionDefinitionInfo missionDefinitionInfo in missions)
				{
					if (missionDefinitionInfo.id.Equals(missionID))
					{
						if (IsEventActive(eventDefinitionInfo))
						{
							return false;
						}
						else
						{
							return true;
						}
					}
				}
			}

			return false;
		}

		public bool IsMissionUsedByEvent(string missionID)
		{
			for (int i = 0; i < eventDefintionModel.eventSchedule.Count; i++)
			{
				EventDefinitionInfo eventDefinitionInfo = eventDefintionModel.eventSchedule [i];

				IEnumerable<MissionDefinitionInfo> missions = campaignsService.GetAllMissions(eventDefinitionInfo.campaignID);

				foreach(MissionDefinitionInfo missionDefinitionInfo in missions)
				{
					if (missionDefinitionInfo.id.Equals(missionID))
					{
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Returns false when the event has no end time, so an open-ended event never ends.
		/// </summary>
		public bool HasEventEnded(EventDefinitionInfo eventDefinitionInfo)
		{
			if (eventDefinitionInfo.GetEventEnd() != null)
			{
				return eventDefinitionInfo.GetEventEnd().HasValue && timeService.s.time >= eventDefinitionInfo.GetEventEnd().GetValueOrDefault();
			}
			else
			{
				return false;
			}
		}

		public bool HasEventStarted(EventDefinitionInfo eventDefinitionInfo)
		{
			if (eventDefinitionInfo.GetEventStart() != null)
			{
				return eventDefinitionInfo.GetEventStart().HasValue && timeService.s.time >= eventDefinitionInfo.GetEventStart().GetValueOrDefault();
			}
			else
			{
				return false;
			}
		}

		public bool HasEventStartedPreview(EventDefinitionInfo eventDefinitionInfo)
		{
			if (eventDefinitionInfo.GetEventPreview() != null)
			{
				return eventDefinitionInfo.GetEventPreview().HasValue && timeService.s.time >= eventDefinitionInfo.GetEventPreview().GetValueOrDefault();
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Negative once the end has passed. Returns TimeSpan.MinValue when there is no end time,
		/// which callers can test for.
		/// </summary>
		public System.TimeSpan GetEventTimeRemaining(EventDefinitionInfo eventDefinitionInfo)
		{
			if (eventDefinitionInfo.GetEventEnd() != null)
			{
				return eventDefinitionInfo.GetEventEnd().GetValueOrDefault() - timeService.s.time;
			}
			else
			{
				return System.TimeSpan.MinValue;
			}
		}

		/// <summary>
		/// Counts down to the event start, not to the preview time. For example, a start at 12:00
		/// and a current time of 10:30 give 1h30m.
		/// </summary>
		public System.TimeSpan GetEventPreviewTimeRemaining(EventDefinitionInfo eventDefinitionInfo)
		{
			if (eventDefinitionInfo.GetEventStart() != null)
			{
				return eventDefinitionInfo.GetEventStart().GetValueOrDefault() - timeService.s.time;
			}
			else
			{
				return System.TimeSpan.MinValue;
			}
		}

		public string GetFeaturedEventImage()
		{
			EventDefinitionInfo eventDefinitionInfo = GetFeaturedActiveSpecialEvent();

			if (eventDefinitionInfo != null)
			{
				return eventDefinitionInfo.featuredSpecialEventImage;
			}

			return string.Empty;
		}

		public string GetFeaturedEventImagePressed()
		{
			EventDefinitionInfo eventDefinitionInfo = GetFeaturedActiveSpecialEvent();

			if (eventDefinitionInfo != null)
			{
				return eventDefinitionInfo.featuredSpecialEventImagePressed;
			}

			return string.Empty;
		}

		public string GetFeaturedEventImageBundle()
		{
			EventDefinitionInfo eventDefinitionInfo = GetFeaturedActiveSpecialEvent();

			if (eventDefinitionInfo != null)
			{
				return eventDefinitionInfo.featuredSpecialEventImageBundle;
			}

			return string.Empty;
		}

		/// <summary>
		/// Depends on GetSpecialEvents putting active events first, so an active event wins over
		/// one that is only in preview. An event qualifies only if it has not ended and all three
		/// featured image fields are non-empty.
		/// </summary>
		public EventDefinitionInfo GetFeaturedActiveSpecialEvent()
		{
			foreach(EventDefinitionInfo eventDefinitionInfo in GetSpecialEvents())
			{
				if (IsEventActive(eventDefinitionInfo) || HasEventStartedPreview(eventDefinitionInfo))
				{
					if (!HasEventEnded(eventDefinitionInfo))
					{
						if (!string.IsNullOrEmpty(eventDefinitionInfo.featuredSpecialEventImageBundle) &&
						    !string.IsNullOrEmpty(eventDefinitionInfo.featuredSpecialEventImage) &&
						    !string.IsNullOrEmpty(eventDefinitionInfo.featuredSpecialEventImagePressed))
						{
							return eventDefinitionInfo;
						}
					}
				}
			}

			return null;
		}

		public bool IsAnySpecialEventFeatured()
		{
			return (GetFeaturedActiveSpecialEvent() != null);
		}

		public bool IsAnySpecialEventActive()
		{
			foreach(EventDefinitionInfo eventDefinitionInfo in GetSpecialEvents())
			{
				if (IsEventActive(eventDefinitionInfo))
				{
					return true;
				}
			}

			return false;
		}

		public bool IsEventActive(EventDefinitionInfo eventDefinitionInfo)
		{
			// A non-empty weekday list overrides start and end times entirely. In that case the
			// event is active only on the listed days, even if its end time has passed.
			if (eventDefinitionInfo.activeOnWeekdays != null &&
				eventDefinitionInfo.activeOnWeekdays.Count > 0)
			{
				foreach(int weekday in eventDefinitionInfo.activeOnWeekdays)
				{
					int convertedWeekday = weekday;

					// The list numbers Sunday as 7, while System.DayOfWeek uses 0 for Sunday. For
					// example, [1, 7] means Monday and Sunday.
					if (convertedWeekday == 7)
					{
						convertedWeekday = 0;
					}

					System.DayOfWeek dayOfWeek = (System.DayOfWeek)convertedWeekday;
	
					if (timeService.s.time.DayOfWeek == dayOfWeek)
					{
						return true;
					}
				}
			}
			else
			{
				return (HasEventStarted(eventDefinitionInfo) && !HasEventEnded(eventDefinitionInfo));
			}

			return false;
		}

		/// <summary>
		/// Merges first-time and regular rewards from every mission in the event's campaign into
		/// one range per item name. For example, quantities 5, 2 and 8 for the same item give min 2
		/// and max 8. Entries named "None" are skipped.
		/// </summary>
		public Dictionary<string, MinMaxAmounts> GetPossibleRewardsForEvent(EventDefinitionInfo eventDefinitionInfo)
		{
			Dictionary<string, MinMaxAmounts> itemsAmountsList = new Dictionary<string, MinMaxAmounts>();

			IEnumerable<MissionDefinitionInfo> missions = campaignsService.GetAllMissions(eventDefinitionInfo.campaignID);

			foreach(MissionDefinitionInfo missionDefinitionInfo in missions)
			{
				if (missionDefinitionInfo.firstTimeRewardsLootTable != null)
				{
					sharedLootService.ParseTable(missionDefinitionInfo.firstTimeRewardsLootTable).ForEach(delegate(LootTableEntryInfo item)
					{
						if (!item.itemName.Equals("None"))
						{
							if (itemsAmountsList.ContainsKey(item.itemName))
							{
								MinMaxAmounts itemAmounts = itemsAmountsList[item.itemName];

								if (item.itemQuantity < itemAmounts.minAmount)
								{
									itemAmounts.minAmount = item.itemQuantity;
								}

								if (item.itemQuantity > itemAmounts.maxAmount)
								{
									itemAmounts.maxAmount = item.itemQuantity;
								}

								// Writes the updated amounts back under the same item name, so the
								// dictionary holds the widened range.
								itemsAmountsList.Remove(item.itemName);
								itemsAmountsList.Add(item.itemName, itemAmounts);
							}
							else
							{
								MinMaxAmounts itemAmounts = new MinMaxAmounts();
								itemAmounts.minAmount = item.itemQuantity;
								itemAmounts.maxAmount = item.itemQuantity;
								itemsAmountsList.Add(item.itemName, itemAmounts);
							}
						}
					});
				}

				if (missionDefinitionInfo.rewardsLootTable != null)
				{
					// Uses the same merge as the first-time table, so an item that appears in both
					// tables gets one combined range.
					sharedLootService.ParseTable(missionDefinitionInfo.rewardsLootTable).ForEach(delegate(LootTableEntryInfo item)
					{
						if (!item.itemName.Equals("None"))
						{
							if (itemsAmountsList.ContainsKey(item.itemName))
							{
								MinMaxAmounts itemAmounts = itemsAmountsList[item.itemName];

								if (item.itemQuantity < itemAmounts.minAmount)
								{
									itemAmounts.minAmount = item.itemQuantity;
								}

								if (item.itemQuantity > itemAmounts.maxAmount)
								{
									itemAmounts.maxAmount = item.itemQuantity;
								}

								itemsAmountsList.Remove(item.itemName);
								itemsAmountsList.Add(item.itemName, itemAmounts);
							}
							else
							{
								MinMaxAmounts itemAmounts = new MinMaxAmounts();
								itemAmounts.minAmount = item.itemQuantity;
								itemAmounts.maxAmount = item.itemQuantity;
								itemsAmountsList.Add(item.itemName, itemAmounts);
							}
						}
					});
				}
			}
			
			return itemsAmountsList;
		}
	}
}
