/*
 * Records a tutorial progress analytics event through the server manager, timestamped from the
 * time service. The payload is a flat list of alternating keys and values. The optional callback
 * runs whether the call succeeds or fails, so the caller continues either way.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using strange.extensions.command.impl;
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.monocle.server;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.sharedcomponents.popupmanager;

namespace jalvabex.prirovex.monocle
{
    public class MarkFtueSequenceProgressParams
    {
        public string phase;
        public string variant;
        public string step;
        public int stepIndex;
        public Action callback;
    }

    public class MarkFtueSequenceProgressCommand : Command
    {
        [Inject]
        public jalvabex.prirovex.sharedcomponents.core.IServerService serverService { get; set; }

        [Inject]
        public jalvabex.prirovex.sharedcomponents.core.TimeService timeService { get; set; }

        [Inject]
        public MarkFtueSequenceProgressParams parameters {get; set;}

        public override void Execute()
        {
            // For phase p, variant v, step s and index 2, the list is tutorialPhase, p,
            // tutorialVariant, v, tutorialStep, s_2.
            serverService.GetServerManager().RecordAnalytics(
                "tutorialProgress",
                timeService.s.time,
                new List<object>
                {
                    "tutorialPhase", parameters.phase,
                    "tutorialVariant", parameters.variant,
                    "tutorialStep", parameters.step + "_" + parameters.stepIndex
                },
                delegate() { if (parameters.callback != null) parameters.callback(); },
                delegate(string httpError, ErrorResponse errResp) { if (parameters.callback != null) parameters.callback(); }
            );
        }
    }
}
