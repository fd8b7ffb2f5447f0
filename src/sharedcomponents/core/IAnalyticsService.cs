using System;
using System.Collections.Generic;
using strange.extensions.signal.impl;

namespace jalvabex.prirovex.sharedcomponents.core
{
	/// <summary>
	/// Analytics backend: started with the player's id, asked for engagements (server-chosen
	/// variants and offers) at decision points, and told about push tokens and notifications.
	/// </summary>
	public interface IAnalyticsService
	{
		/// <summary>
		/// Dispatched once Init has finished.
		/// </summary>
		Signal IsInitComplete { get; }

		void Init(string userID, DeltaDNAInfo info = null);

		void Stop();

		/// <summary>
		/// Calls back with the engagement parameters for the decision point.
		/// </summary>
		void RequestEngagement(string decisionPoint, Action<Dictionary<string, object>> onEngagementReceived);

		void UpdatePushToken(string token);

		void RecordPushNotification(Dictionary<string, object> payload);
	}
}
