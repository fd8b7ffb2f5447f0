using System.Collections.Generic;
using System.Diagnostics;
using jalvabex.prirovex.monocle.server;
using jalvabex.prirovex.monocle.server.Requests;

namespace jalvabex.prirovex.sharedcomponents.core
{
	/// <summary>
	/// Times loading events. Start begins a named event's clock, Elapsed records the time so far
	/// and End records it and stops the event. Each record goes to loggedEvents
	/// ("event:message" -> milliseconds) and, when a game server manager exists, to its telemetry
	/// batch. Paused time (app in the background) is not counted.
	/// </summary>
	public class TelemetryService
	{
		[Inject]
		public IServerService serverService { get; set; }

		/// <summary>
		/// Recorded times in milliseconds, by "eventName:message".
		/// </summary>
		public Dictionary<string, long> loggedEvents = new Dictionary<string, long>();

		/// <summary>
		/// Set by the PacketZoom init callback; sent along with each event.
		/// </summary>
		public bool usingPacketZoom { get; set; }

		private Dictionary<string, Stopwatch> runningEvents = new Dictionary<string, Stopwatch>();

		/// <summary>
		/// Starts (or restarts) the clock of an event.
		/// </summary>
		public void LogLoadingEventStart(string eventName, string message)
		{
			runningEvents[eventName] = Stopwatch.StartNew();
			Record(eventName, message, 0);
		}

		/// <summary>
		/// Records the time since the event started; the event keeps running.
		/// </summary>
		public void LogLoadingEventElapsed(string eventName, string message)
		{
			Stopwatch watch;
			if (!runningEvents.TryGetValue(eventName, out watch))
			{
				UnityEngine.Debug.LogWarningFormat("[TelemetryService] {0} was not started", eventName);
				return;
			}
			Record(eventName, message, watch.ElapsedMilliseconds);
		}

		/// <summary>
		/// Records the time since the event started and ends it; a second End is ignored.
		/// </summary>
		public void LogLoadingEventEnd(string eventName, string message)
		{
			Stopwatch watch;
			if (!runningEvents.TryGetValue(eventName, out watch))
			{
				UnityEngine.Debug.LogWarningFormat("[TelemetryService] {0} was not started", eventName);
				return;
			}
			runningEvents.Remove(eventName);
			Record(eventName, message, watch.ElapsedMilliseconds);
		}

		public void PauseAllEvents()
		{
			foreach (Stopwatch watch in runningEvents.Values)
			{
				watch.Stop();
			}
		}

		public void ResumeAllEvents()
		{
			foreach (Stopwatch watch in runningEvents.Values)
			{
				watch.Start();
			}
		}

		private void Record(string eventName, string message, long elapsedMs)
		{
			loggedEvents[eventName + ":" + message] = elapsedMs;

			ServerManager serverManager = serverService == null ? null : serverService.GetServerManager();
			if (serverManager == null)
			{
				return;
			}

			Dictionary<string, object> data = new Dictionary<string, object>();
			data.Add("loadingEvent", eventName);
			data.Add("message", message);
			data.Add("elapsedMs", elapsedMs);
			data.Add("usingPacketZoom", usingPacketZoom);

			// Queued for the next telemetry batch; the callbacks are not called back.
			serverManager.LogTelemetry(LogTelemetryRequest.TelemetryLevel.INFO, data, () => { }, (httpError, errorResponse) => { });
		}
	}
}
