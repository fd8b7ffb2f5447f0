using System;
using System.Collections.Generic;
using UnityEngine;
using strange.extensions.context.api;
using jalvabex.prirovex.monocle.server;

namespace jalvabex.prirovex.sharedcomponents.core
{
	/// <summary>
	/// Owns the server-aligned clock (s, a TimeManager under the context view) and answers reset
	/// questions against it. Every reset is counted on the server clock (UTC): daily resets at a
	/// time of day, periodic resets every N hours counted from midnight, and weekly resets at the
	/// midnight that starts a weekday (1 = Monday through 7 = Sunday).
	/// </summary>
	public class TimeService
	{
		[Inject(ContextKeys.CONTEXT_VIEW)]
		public GameObject contextView { get; set; }

		[Inject]
		public SyncTimeSignal<SyncTimeCommandParameters> syncTimeSignal { get; set; }

		[Inject]
		public ILocalConfigService localConfService { get; set; }

		[Inject]
		public LocalConfigurationLoadedSignal localConfLoadedSignal { get; set; }

		/// <summary>
		/// Set in PostConstruct; null until injection completes.
		/// </summary>
		public TimeManager s { get; private set; }

		[PostConstruct]
		public void PostConstruct()
		{
			GameObject go = new GameObject("TimeManager");
			go.transform.parent = contextView.transform;

			s = go.AddComponent<TimeManager>();
			s.localConfService = localConfService;
			// The manager waits frame by frame for this signal before its first sync; it is handed
			// on once the local config names the game server.
			localConfLoadedSignal.AddOnce(() => s.syncTimeSignal = syncTimeSignal);
		}

		/// <summary>
		/// Time from now until the given moment; negative once it has passed.
		/// </summary>
		public TimeSpan GetTimeLeftTillNextReset(DateTime resetAt)
		{
			return ToUtc(resetAt) - s.time;
		}

		/// <summary>
		/// Time until the next occurrence of a daily reset at the given time of day ("H:mm:ss",
		/// e.g. "4:00:00"). No reset hour gives TimeSpan.Zero.
		/// </summary>
		public TimeSpan GetTimeLeftTillNextReset(string resetHour)
		{
			TimeSpan timeOfDay;
			if (!TryParseResetHour(resetHour, out timeOfDay))
			{
				return TimeSpan.Zero;
			}

			DateTime now = s.time;
			DateTime next = now.Date.Add(timeOfDay);
			if (next <= now)
			{
				next = next.AddDays(1);
			}
			return next - now;
		}

		/// <summary>
		/// Time until the next periodic reset (every resetEveryHours hours from midnight, the last
		/// period of a day ending at the next midnight), or, when no period is given, until the
		/// next midnight that starts the weekday resetAtDayOfWeek. Neither gives TimeSpan.Zero.
		/// E.g. (24, 0) is the time to the next midnight and (0, 1) the time to next Monday.
		/// </summary>
		public TimeSpan GetTimeLeftTillNextReset(int resetEveryHours = 0, int resetAtDayOfWeek = 0)
		{
			DateTime now = s.time;
			DateTime midnight = now.Date;

			if (resetEveryHours > 0)
			{
				int periodsPassed = PeriodsSinceMidnight(now, resetEveryHours);
				DateTime next = midnight.AddHours((periodsPassed + 1) * resetEveryHours);
				if (next > midnight.AddDays(1))
				{
					next = midnight.AddDays(1);
				}
				return next - now;
			}

			if (resetAtDayOfWeek >= 1 && resetAtDayOfWeek <= 7)
			{
				int daysAhead = (resetAtDayOfWeek - WeekdayNumber(now) + 7) % 7;
				// Today's reset was at this midnight, so the next one is a week away.
				if (daysAhead == 0)
				{
					daysAhead = 7;
				}
				return midnight.AddDays(daysAhead) - now;
			}

			return TimeSpan.Zero;
		}

		/// <summary>
		/// True when a daily reset at the given time of day ("H:mm:ss") has happened after
		/// lastTime. No reset hour means no reset.
		/// </summary>
		public bool HasReset(DateTime lastTime, string resetHour)
		{
			TimeSpan timeOfDay;
			if (!TryParseResetHour(resetHour, out timeOfDay))
			{
				return false;
			}

			DateTime now = s.time;
			DateTime lastReset = now.Date.Add(timeOfDay);
			if (lastReset > now)
			{
				lastReset = lastReset.AddDays(-1);
			}
			return ToUtc(lastTime) < lastReset;
		}

		/// <summary>
		/// True when a periodic reset (every resetEveryHours hours from midnight) or a weekday
		/// reset (the midnight starting one of resetsOnWeekdays, 1 = Monday through 7 = Sunday) has
		/// happened after lastTime. With neither, nothing resets.
		/// </summary>
		public bool HasReset(DateTime lastTime, int resetEveryHours, List<int> resetsOnWeekdays = null)
		{
			DateTime now = s.time;
			DateTime midnight = now.Date;
			DateTime? lastReset = null;

			if (resetEveryHours > 0)
			{
				int periodsPassed = PeriodsSinceMidnight(now, resetEveryHours);
				lastReset = midnight.AddHours(periodsPassed * resetEveryHours);
			}

			if (resetsOnWeekdays != null && resetsOnWeekdays.Count > 0)
			{
				// Walks back over the last week to the latest midnight that starts a listed day.
				for (int daysBack = 0; daysBack < 7; daysBack++)
				{
					DateTime day = midnight.AddDays(-daysBack);
					if (resetsOnWeekdays.Contains(WeekdayNumber(day)))
					{
						if (lastReset == null || day > lastReset.Value)
						{
							lastReset = day;
						}
						break;
					}
				}
			}

			return lastReset != null && ToUtc(lastTime) < lastReset.Value;
		}

		private static bool TryParseResetHour(string resetHour, out TimeSpan timeOfDay)
		{
			timeOfDay = TimeSpan.Zero;
			if (string.IsNullOrEmpty(resetHour))
			{
				return false;
			}
			if (!TimeSpan.TryParse(resetHour, out timeOfDay))
			{
				Debug.LogWarningFormat("[TimeService] Unreadable reset hour {0}", resetHour);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Whole periods of the given hours passed since the midnight that starts now's day.
		/// </summary>
		private static int PeriodsSinceMidnight(DateTime now, int periodHours)
		{
			return (int)((now - now.Date).TotalHours / periodHours);
		}

		/// <summary>
		/// Monday = 1 through Sunday = 7, the numbering the game definitions use.
		/// </summary>
		public static int WeekdayNumber(DateTime date)
		{
			int day = (int)date.DayOfWeek;
			return day == 0 ? 7 : day;
		}

		/// <summary>
		/// The clock is UTC; dates read as local time are converted, others are taken as UTC.
		/// </summary>
		private static DateTime ToUtc(DateTime date)
		{
			return date.Kind == DateTimeKind.Local ? date.ToUniversalTime() : date;
		}
	}
}
