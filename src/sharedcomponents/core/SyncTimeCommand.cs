using UnityEngine;
using strange.extensions.command.impl;
using jalvabex.prirovex.monocle.server;
using jalvabex.prirovex.monocle.server.Requests;

namespace jalvabex.prirovex.sharedcomponents.core
{
	/// <summary>
	/// Takes one clock sample: asks the game server for its time and answers the TimeManager with
	/// the offset between server time and device time.
	/// </summary>
	public class SyncTimeCommand : Command
	{
		[Inject]
		public SyncTimeCommandParameters parameters { get; set; }

		[Inject]
		public IServerService serverService { get; set; }

		public override void Execute()
		{
			ServerManager serverManager = serverService.GetServerManager();

			// Without a game server (the tools' stub service) the device clock is the only clock,
			// so the offset is zero.
			if (serverManager == null)
			{
				parameters.SuccessCallback(parameters.SyncID, 0L);
				return;
			}

			Retain();

			long sentAt = TimeManager.DateTimeToJavaTimeStamp(System.DateTime.UtcNow);
			serverManager.GetTime(
				(GetTimeResponse resp) =>
				{
					long receivedAt = TimeManager.DateTimeToJavaTimeStamp(System.DateTime.UtcNow);
					long requestedAt = resp.clientRequestTime > 0 ? resp.clientRequestTime : sentAt;

					// The server stamped its time about halfway through the round trip, so the
					// device time at that moment is the midpoint of sending and receiving.
					long offset = resp.serverTime - (requestedAt + receivedAt) / 2;

					parameters.SuccessCallback(parameters.SyncID, offset);
					Release();
				},
				(string httpError, ErrorResponse errorResponse) =>
				{
					Debug.LogWarningFormat("[SyncTimeCommand] Time sync {0} failed: {1}", parameters.SyncID, httpError);
					parameters.FailedCallback(parameters.SyncID, httpError, errorResponse);
					Release();
				});
		}
	}
}
