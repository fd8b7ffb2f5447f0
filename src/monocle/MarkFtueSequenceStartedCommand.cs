/*
 * Tells the server that the current first-time-user phase has started. It reads the variant and
 * current phase from the FTUE manager and sends them through InitializeFtuePhase. On success, the
 * response updates the manager's progress. The injected parameters' callback runs after both
 * success and error, so the caller always gets control back.
 */
using jalvabex.prirovex.monocle.server;
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.sharedcomponents.core;
using strange.extensions.command.impl;
using UnityEngine;

namespace jalvabex.prirovex.monocle
{
	public class MarkFtueSequenceStartedCommand : Command
	{

		[Inject]
		public PlayerService playerService { get; set; }

		[Inject]
		public IServerService serverService { get; set; }

		[Inject]
		public FtueManagerService ftueManagerService { get; set; }

		[Inject]
		public MarkFtueSequenceStartedParams parameters { get; set; }



		public override void Execute ()
		{
			string ftueVariant = ftueManagerService.GetFtueVariant();
			FtuePhase currentPhase = ftueManagerService.GetCurrentFtuePhase();
			Debug.Log ("MarkFtueSequenceStartedCommand:Execute currrentPhase:" + currentPhase);
			serverService.GetServerManager().InitializeFtuePhase(currentPhase.id,
				ftueVariant,
				(UpdateFtueProgressResponse resp) =>
				{
					Debug.Log("MarkFtueSequenceStartedCommand: Success");
					// Progress is updated before the callback, so the caller already sees the new
					// phase state.
					ftueManagerService.UpdateFtueProgress(resp);
					parameters.callback();
				},
				(string httpError, ErrorResponse errResp) =>
				{
					Debug.LogError(string.Format("MarkFtueSequenceStartedCommand:MarkFtueStepCompleted Http Error: {0}, ErrResp: {1}", httpError, (errResp == null) ? "<none>" : errResp.err));
					parameters.callback();
				});
		}

	}

}
