/*
 * Sends the end-of-mission result to the server and applies the reply to the local player model,
 * retrying after some failures. Execute retains the command and calls DoEndMissionRequest. On
 * success, rewards, cards, inventory and mission state are applied, the model-updated signal
 * fires, the caller's callback runs and the command releases. On failure, it retries up to two
 * more times after a short random wait, with a hidden GameObject hosting the coroutine; otherwise
 * it dispatches the failure signal and releases. Release destroys that GameObject and dispatches
 * false to the server sync popup signal.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.sharedcomponents.popupmanager;
using strange.extensions.command.impl;
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.monocle.combat;
using jalvabex.prirovex.monocle;

namespace jalvabex.prirovex.monocle
{		    
    public class BattleRetryCoroutineProxy : MonoBehaviour { }; // This is really only so we can instantiate a gameobject with this component to start a coroutine that will continue off-screen

    public class EndMissionParams
    {
        public string missionID;
		public int starsAwarded;
		public long combatSeed;
		public long battleTimeSeconds;
		public int lastWave;
		public bool debugButtonsUsed;
		public bool missionEndForced;
        public BorrowCardInfo borrowed;
        /// <summary>
        /// The success path invokes this without a null check, so it must be set.
        /// </summary>
        public Action<CompleteMissionResponse> callback;
        public CombatResultsLogInfo combatResultsLogInfo;
    };

	public class EndMissionCommand : Command
	{
		[Inject] public PlayerService playerService { get; set; }
        [Inject] public IAnalyticsService analyticsService{ get; set; }
		[Inject] public EndMissionParams commandParams { get;set; }
		[Inject] public IServerService serverService{ get; set; }
		[Inject] public FtueManagerService ftueManagerService{ get; set; }
		[Inject] public ShowServerSyncPopupSignal<bool> showServerSyncPopupSignal{ get; set; }
		[Inject] public CampaignsService campaignService{ get; set; }
		[Inject] public PlayerModelUpdatedSignal playerModelUpdatedSignal{ get; set; }
		[Inject] public ServerCommandFailedSignal<string, ErrorResponse> serverCommandFailedSignal{ get; set; }

        MonoBehaviour retryProxy = null; // Persists off-screen during the "try to send request again" period
		/// <summary>
		/// Counts failed attempts across retries; it is kept on the command so each retry sees the
		/// earlier failures.
		/// </summary>
		int retryCount = 0;

		public override void Execute()
		{ 
            Retain(); // Prevent garbage collection -- release manually when done
			Debug.Log("EndMissionCommand missionID:" + commandParams.missionID + " combatSeed:" + commandParams.combatSeed);
			DoEndMissionRequest();
		}
	
        public override void Release()
        {
            if (retryProxy != null)
            {
                UnityEngine.Object.Destroy(retryProxy.gameObject);
            }

            showServerSyncPopupSignal.Dispatch(false);
            base.Release();
        }

	    void DoEndMissionRequest()
	    {
            serverService.GetServerManager().EndMission(commandParams.missionID, commandParams.combatSeed, commandParams.starsAwarded, commandParams.lastWave, commandParams.battleTimeSeconds, commandParams.combatResultsLogInfo, commandParams.debugButtonsUsed,

			    (CompleteMissionResponse response) => {

				    if (!commandParams.missionEndForced) {
					    ftueManagerService.ServerActionTriggered();
				    }

				    playerService.AddInventoryItemsToPlayerInventory(response.inventoryRewards);
				    playerService.AddCardsToPlayerInventory(response.unlockedCards);
				    playerService.SetInventoryItemValues(response.resultInventory);

				    // The first time this mission comes back from the server, a mission state is
				    // created and registered; then it is filled from the response.
				    MissionStateInfo missionStateInfo = playerService.GetMission(commandParams.missionID);
				    if (missionStateInfo == null) {
					    missionStateInfo = new MissionStateInfo();
					    playerService.AddMissionInfo(missionStateInfo);
				    }
					missionStateInfo.PopulateFromMissionInfo(response.missionInfo);

                    playerModelUpdatedSignal.Dispatch();
				    commandParams.callback(response);

					CampaignDefinitionInfo campaign = campaignService.GetCampaignForMission(commandParams.missionID);
					string campaignID = campaign == null ? string.Empty : campaign.id;
					List<string> priorSquad = null;
					(playerService.playerModel as DefaultPlayerModel).priorSquads.TryGetValue(campaignID, out priorSquad);

                    Release();
				},

			    // Error callback
				(string httpError, ErrorResponse errResp) => {
						retryCount++;

						// A retry happens only while there have been fewer than three failures and
						// the error is not a 4xx code; a null errResp counts as retryable.
						// Example: codes 500 and 500 give two retries and a third failure stops,
						// while a 404 fails at once.
						var willRetry = retryCount < 3 && (errResp == null || errResp.code < 400 || errResp.code > 499);

						if (willRetry)
						{
							Debug.LogWarningFormat("EndMissionCommand - retrying after server request failure {0} {1}", httpError, errResp);

							// A command is not a MonoBehaviour, so a GameObject with
							// BattleRetryCoroutineProxy hosts the coroutine; it is created once
							// and reused across retries.
							if (retryProxy == null)
								retryProxy = new GameObject("EndMissionCommandRetryProxy").AddComponent<BattleRetryCoroutineProxy>();
							retryProxy.StartCoroutine(RetryEndMissionRequestWithDelay());
						}
						else
						{
							// Both final paths call Release, which destroys the retry proxy and
							// dispatches false to the sync popup signal.
							serverCommandFailedSignal.Dispatch(httpError, errResp);

                            Release();
						}
			    });
	    }

		IEnumerator RetryEndMissionRequestWithDelay()
		{
			var delay = UnityEngine.Random.value + 0.1f; // Random delay between 0.1 and 1.1 seconds
			Debug.LogFormat("EndMissionCommand - waiting {0} seconds to reattempt request", delay);
			yield return new WaitForSeconds(delay);
			Debug.LogFormat("EndMissionCommand - Reattempting end mission request (retry #{0})", retryCount);
			// Resends with the same params; the callbacks of that request decide again whether to
			// release or to retry.
			DoEndMissionRequest();
		}
	}
}
