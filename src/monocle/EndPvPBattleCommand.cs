/*
 * Reports the end of an island PvP battle to the server, retrying transient failures. Execute
 * retains the command and records the player's rank before the first request, so the success
 * callback gets the pre-battle rank alongside the response. A failed request is retried after a
 * short random delay, run as a coroutine on a temporary GameObject. An expired-battle error calls
 * its own callback, and other errors go to the shared failure signal. Each final outcome calls
 * Release, which destroys the retry object and hides the sync popup.
 */
using System;
using System.Collections;
using jalvabex.prirovex.monocle.combat;
using jalvabex.prirovex.monocle.server;
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.sharedcomponents.popupmanager;
using strange.extensions.command.impl;
using strange.extensions.signal.impl;
using UnityEngine;

namespace jalvabex.prirovex.monocle
{
	public class EndPvPBattleParams
	{
		public string opponentID;
		public int starsAwarded;
		public long combatSeed;
		public long battleTimeSeconds;
		public bool debugButtonsUsed;

		public Action<long, CompletePvpBattleResponse> callback;
		public CombatResultsLogInfo combatResultsLogInfo;
		public Action battleExpiredCallback;
	}

	public class EndPvPBattleCommand : Command 
	{
		[Inject]
		public PlayerService playerService { get; set; }

		[Inject]
		public jalvabex.prirovex.sharedcomponents.core.IAnalyticsService analyticsService { get; set; }

		[Inject]
		public GameRulesService gameRulesService { get; set; }

		[Inject]
		public EndPvPBattleParams commandParams { get; set; }

		[Inject]
		public IServerService serverService { get; set; }

		[Inject]
		public NativePlatformAuthService nativePlatformAuthService { get; set; }

		[Inject]
		public ServerCommandFailedSignal<string, ErrorResponse> serverCommandFailedSignal { get; set; }

		[Inject]
		public ShowServerSyncPopupSignal<bool> showServerSyncPopupSignal { get; set; }

		/// <summary>
		/// Created on the first retry only and reused for later ones, so at most one proxy exists
		/// per command.
		/// </summary>
		MonoBehaviour retryProxy = null;
		/// <summary>
		/// Counts failed attempts across retries, because the same instance re-sends the request.
		/// </summary>
		int retryCount = 0;

		/// <summary>
		/// Captured in Execute before any request is sent, so it still holds the rank from before
		/// this battle's result was applied.
		/// </summary>
		long prevPvPRank;

		public override void Execute()
		{
			Retain();	// Prevent the command instance from being GC'ed until logging completes or fails

			prevPvPRank = playerService.GetPlayerIslandPvPRank();

			DoEndBattleRequest();
		}

		public override void Release()
		{
			// Null when no retry ever happened, since the proxy is created only on failure.
			if (retryProxy != null)
			{
				GameObject.Destroy(retryProxy.gameObject);
			}
			showServerSyncPopupSignal.Dispatch(false);
			base.Release();
		}

		void DoEndBattleRequest()
		{
			serverService.GetServerManager().CompleteIslandPvpBattle(
				commandParams.opponentID,
				commandParams.starsAwarded,
				commandParams.combatSeed,
				commandParams.battleTimeSeconds,
				commandParams.combatResultsLogInfo,
				commandParams.debugButtonsUsed,
				(CompletePvpBattleResponse response) =>
				{
					commandParams.callback(prevPvPRank, response);

					string prevTerritoryKey = MonocleGameConstants.GetPvPPrevTerritoryKey(playerService.GetPlayerID());
					// The territory name is stored under a key built from the player's ID, so
					// different accounts on one device keep separate values.
					PlayerPrefs.SetString(prevTerritoryKey, response.playerUpdatedLeaderboardEntry.islandPvpTerritoryName);

					// Only a win reports the updated win count to the native leaderboard, and only
					// when the server sent one.
					if (commandParams.combatResultsLogInfo.combatResultsLogEndInfo.didPlayerWin == true)
					{
						//Report a leaderboard score - for the number of pvps the player has won
						if (response.newPlayerPvpWinCount.HasValue)
						{
							nativePlatformAuthService.util.RecordLeaderboardScore(gameRulesService.GetNativePvpLeaderboardID(), response.newPlayerPvpWinCount.Value);
						}
					}

					Release();
				},
				(string httpError, ErrorResponse errResp) =>
				{
					retryCount++;
					// Example: the first and second failures leave retryCount at 1 and 2, so a
					// null error response or a code such as 500 is retried. The third failure
					// leaves it at 3 and stops retrying. A code from 400 to 499 is never retried.
					bool shouldRetry = (retryCount < 3) && (errResp == null || errResp.code < 400 || errResp.code > 499);
					if (shouldRetry)
					{
						Debug.LogWarningFormat("EndPvPBattleCommand - retrying after server request failure {0} {1}", httpError, errResp);
						if (retryProxy == null)
						{
							retryProxy = new GameObject("EndPvPBattleCommandRetryProxy").AddComponent<BattleRetryCoroutineProxy>();
						}
						retryProxy.StartCoroutine(RetryEndBattleRequestWithDelay());
					}
					else if (errResp != null && errResp.err.Equals("ERR_BATTLE_EXPIRED"))
					{
						commandParams.battleExpiredCallback();
						Release();
					}
					else
					{
						serverCommandFailedSignal.Dispatch(httpError, errResp);
						Release();
					}
				});
		}

		IEnumerator RetryEndBattleRequestWithDelay()
		{
			// Random.value lies between 0 and 1, so the wait is between 0.1 and 1.1 seconds.
			float delay = UnityEngine.Random.value + 0.1f;
			Debug.LogFormat("EndPvPBattleCommand - waiting {0} seconds to reattempt request", delay);
			yield return new WaitForSeconds(delay);
			Debug.LogFormat("EndPvPBattleCommand - Reattempting end mission request (retry #{0})", retryCount);
			// The retry reuses the same parameters and callbacks, so a later success still reports
			// prevPvPRank from Execute.
			DoEndBattleRequest();
		}
	}

	public class EndPvPBattleSignal<T> : Signal<T>
	{}
}
