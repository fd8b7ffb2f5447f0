/*
 * Reports a finished tutorial sequence to the server. A static flag allows only one such request
 * at a time across all command instances. While a request is pending, a further Execute only logs
 * a warning and returns, and its callbacks never run. On success, FTUE progress is updated from
 * the response and successCallback runs; on error, failureCallback runs. Both paths clear the flag
 * afterwards.
 */
using System;
using UnityEngine;

using strange.extensions.command.impl;
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.monocle.server;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.sharedcomponents.popupmanager;

namespace jalvabex.prirovex.monocle
{
    public class MarkFtueSequenceCompleteParams
    {
        public FtuePhase phase;
        public FtueSequenceData sequence;
        public Action successCallback;
        public Action failureCallback;
    }

    public class MarkFtueSequenceCompleteCommand : Command
    {
        /// <summary>
        /// Static so it spans command instances. It is cleared only inside the server callbacks, so
        /// a request that never answers leaves it set.
        /// </summary>
        private static bool completeCommandInProgress = false;

        [Inject]
        public PlayerService playerService { get; set; }

        [Inject]
        public jalvabex.prirovex.sharedcomponents.core.IServerService serverService { get; set; }

        [Inject]
        public FtueManagerService ftueManagerService { get; set; }

        [Inject]
        public MarkFtueSequenceCompleteParams parameters { get; set; }

        public override void Execute()
        {
            // phase and sequence must be non-null, since this log dereferences both before the
            // guard.
            Debug.Log("MarkFtueSequenceCompleteCommand:Execute currrentPhase:" + parameters.phase.id + " currentSequence:" + parameters.sequence.name);

            if (completeCommandInProgress)
            {
                Debug.LogWarning("MarkFtueSequenceCompleteCommand:Already in progress:" + parameters.phase.id + " currentSequence:" + parameters.sequence.name);
                return;
            }
            completeCommandInProgress = true;

                serverService.GetServerManager().MarkFtueStepCompleted(
                    parameters.phase.id, parameters.sequence.name,
                    (UpdateFtueProgressResponse resp) =>
                    {
                        Debug.Log("MarkFtueSequenceCompleteCommand:MarkFtueStepCompleted Success");

                        ftueManagerService.UpdateFtueProgress(resp);
                        // Both callbacks are called without null checks, so callers must supply
                        // them. The flag is cleared only after the callback, so an Execute started
                        // from within it is dropped.
                        parameters.successCallback();
                        completeCommandInProgress = false;
                    },
                    (httpError, errResp) =>
                    {
                        Debug.LogError(string.Format("MarkFtueSequenceCompleteCommand:MarkFtueStepCompleted Http Error: {0}, ErrResp: {1}", httpError, errResp == null ? "<none>" : errResp.err));
                        parameters.failureCallback();
                        completeCommandInProgress = false;
                    }
                );

        }
    }
}
