/*
 * Payload for SimulateMissionSignal, which runs SimulateMissionCommand: a mission definition ID, a
 * simulation count and a response callback.
 */
using UnityEngine;
using System;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.monocle;

namespace jalvabex.prirovex.monocle
{		
	public class SimulateMissionParams
	{
		public string missionDefID;
        public int timesToSim;
		public Action<CompleteMissionResponse> callback;	
	}
}
