/*
 * Shared end-of-battle state that the win, lose and exit states extend. OnEnterState stores the
 * view and the state data that every other member reads, so it must run before OnWinBattle or
 * OnLoseBattle. Those methods end combat, destroy the status displays, stop autoplay, work out the
 * duration and stars, and then dispatch a PvP or mission end request with a callback. While the
 * reply is pending, OnUpdateState counts real time and shows a server sync popup after a delay set
 * by the game rules. Each result callback hides that popup and then shows a results panel.
 */
using UnityEngine;

using jalvabex.prirovex.monocle.server;
using jalvabex.prirovex.monocle.server.Requests;

using strange.extensions.signal.impl;

using jalvabex.prirovex.sharedcomponents.audiomanager;
using jalvabex.prirovex.sharedcomponents.core;
using System;
using Vectrosity;

namespace jalvabex.prirovex.monocle
{	
	public class EndBattleState : MonoBehaviour, IBattleStageState {

		protected BattleStageView view;
		protected BattleStageViewStateData battleStateData;
		
		/// <summary>
		/// Seconds of unscaled time spent waiting for the current reply; it is reset to 0 on each
		/// dispatch.
		/// </summary>
		protected float			serverResponseWaitTime;
		/// <summary>
		/// Set once the popup is shown, so OnUpdateState shows it only once and
		/// ServerResponseReceived knows whether to hide it.
		/// </summary>
		protected bool 			showingServerWaitSpinner;
		protected bool 			waitingForServerResponse;
		
		public EndBattleState()
		{}
		
		/// <summary>
		/// Clears the wait fields so that a reused state component does not carry a pending wait
		/// from an earlier battle.
		/// </summary>
		public virtual bool OnEnterState(BattleStageView view, BattleStageViewStateData battleStateData)
		{
			Debug.LogFormat("[{0}] Successfully entered {1}.", view.GetType().Name, GetType().Name);
			this.view = view;
			this.battleStateData = battleStateData;

			view.debugRoundInfo.text = "EndBattleState";

			serverResponseWaitTime = 0f;
			showingServerWaitSpinner = false;
			waitingForServerResponse = false;
			
			return true;
		}
		public bool AllowUserInput()
		{
			return false;
		}
		/// <summary>
		/// Uses unscaledDeltaTime so the wait is measured in real seconds even when the time scale
		/// is 0 or sped up. For example, with a 5-second rule and a time scale of 2, the popup
		/// still appears after 5 real seconds.
		/// </summary>
		public void OnUpdateState()
		{
			if(waitingForServerResponse && !showingServerWaitSpinner)
			{	// we are waiting for the server results to come back
				serverResponseWaitTime += Time.unscaledDeltaTime;
				if(serverResponseWaitTime >= view.gameRulesService.GetTimeBeforeServerSyncPopupAfterBattle() )
				{	// after enough time pops up the wait for server popup.
					view.showServerSyncPopupSignal.Dispatch(true);
					showingServerWaitSpinner = true;
				}
			}
		}
		public bool OnExitState()
		{
			Debug.LogFormat("[{0}] Successfully exited {1}.", view.GetType().Name, GetType().Name);
			
			return true;
		}
		
		public void OnHide()
		{
			StopAllCoroutines();
		}
		
		/// <summary>
		/// The cast truncates: a start time and a current time 90.9 seconds apart give a duration
		/// of 90.
		/// </summary>
		public void CalculateBattleTimeElapsed()
		{
			System.TimeSpan timeElapsed = view.timeService.s.time - battleStateData.battleStartTime;
			battleStateData.battlePlayedDuration = (int)timeElapsed.TotalSeconds;
		}

		/// <summary>
		/// combatHasEnded is set before SetAutoPlay(false), so the time scale returns to 1 rather
		/// than defaultTimeScale. Stars come from the combat manager before the request is built.
		/// </summary>
		public void OnWinBattle()
		{
			view.combatManager.EndCombat(battleStateData.totalAutoplayTime);
			foreach(BattleStageCharacterOrg viewCard in view.battleStateData.modelToViewCardStateDict.Values)
			{
				viewCard.DestroyStatusOrg();
			}

			battleStateData.combatHasEnded = true;
			view.battleOverlay.gameObject.SetActive(false);

			BattleStageViewUtility.SetAutoPlay(view, false);

			CalculateBattleTimeElapsed();

			view.HideStates ();
			
			if(!string.IsNullOrEmpty(battleStateData.pvpOpponentID)) {
				battleStateData.combatStarResult = view.combatManager.GetNumberOfPlayerStars();
				
				EndPvPBattleParams requestParameters = new EndPvPBattleParams();
				requestParameters.opponentID = battleStateData.pvpOpponentID;
				requestParameters.combatSeed = battleStateData.combatSeed;
				requestParameters.starsAwarded = battleStateData.combatStarResult;
				requestParameters.callback = OnPvPBattleWinSuccess;
				requestParameters.battleTimeSeconds = battleStateData.battlePlayedDuration;
				requestParameters.debugButtonsUsed = battleStateData.debugButtonsUsed;
				
				requestParameters.combatResultsLogInfo = view.combatManager.GetCombatResultsLogInfo();
				// An expired PvP battle goes to the loss callback with the out-of-time flag, even
				// on this winning path.
				requestParameters.battleExpiredCallback = 
					delegate {
						battleStateData.ranOutOfPvPTime = true;
						OnPvPBattleLoseSuccess(0, null);
					};
				
				view.endPvPBattleSignal.Dispatch(requestParameters);
				serverResponseWaitTime = 0;
				showingServerWaitSpinner = false;
				waitingForServerResponse = true;
			} else {

				battleStateData.combatStarResult = view.combatManager.GetNumberOfPlayerStars();
				EndMissionParams requestParameters = new EndMissionParams();
				requestParameters.missionID = battleStateData.activeMissionInfo.id;
				requestParameters.combatSeed = battleStateData.combatSeed;
				requestParameters.starsAwarded = battleStateData.combatStarResult;
				requestParameters.battleTimeSeconds = battleStateData.battlePlayedDuration;
				
				requestParameters.combatResultsLogInfo = view.combatManager.GetCombatResultsLogInfo();
				
				requestParameters.callback = OnBattleWinSuccess;
				// Only the mission win request carries borrowed combatant info, and unlike the
				// loss path it sends no lastWave.
				requestParameters.borrowed = battleStateData.borrowedCombatantInfo;

				requestParameters.debugButtonsUsed = battleStateData.debugButtonsUsed;

				view.endMissionSignal.Dispatch(requestParameters);
				serverResponseWaitTime = 0;
				showingServerWaitSpinner = false;
				waitingForServerResponse = true;
			}
		}

		/// <summary>
		/// Virtual so that the exit state can send -1 stars instead of 0. The mission request here
		/// includes the wave that was reached.
		/// </summary>
		public virtual void OnLoseBattle()
		{
			view.combatManager.EndCombat(battleStateData.totalAutoplayTime);
			foreach(BattleStageCharacterOrg viewCard in view.battleStateData.modelToViewCardStateDict.Values)
			{
				viewCard.DestroyStatusOrg();
			}

			battleStateData.combatHasEnded = true;
			view.battleOverlay.gameObject.SetActive(false);
			BattleStageViewUtility.SetAutoPlay(view, false);
			CalculateBattleTimeElapsed();
			battleStateData.combatStarResult = 0;
			
			view.HideStates ();
			
			if(!string.IsNullOrEmpty(battleStateData.pvpOpponentID)) {
				EndPvPBattleParams requestParameters = new EndPvPBattleParams();
				requestParameters.combatSeed = battleStateData.combatSeed;
				requestParameters.opponentID = battleStateData.pvpOpponentID;
				requestParameters.starsAwarded = battleStateData.combatStarResult;
				requestParameters.callback = OnPvPBattleLoseSuccess;
				requestParameters.battleTimeSeconds = battleStateData.battlePlayedDuration;
				
				requestParameters.combatResultsLogInfo = view.combatManager.GetCombatResultsLogInfo();
				
				requestParameters.battleExpiredCallback = 
					delegate {
						battleStateData.ranOutOfPvPTime = true;
						OnPvPBattleLoseSuccess(0, null);
						
					};
				
				view.endPvPBattleSignal.Dispatch(requestParameters);
				serverResponseWaitTime = 0;
				showingServerWaitSpinner = false;
				waitingForServerResponse = true;
			} else {
				EndMissionParams requestParameters = new EndMissionParams();
				requestParameters.missionID = battleStateData.activeMissionInfo.id;
				requestParameters.combatSeed = battleStateData.combatSeed;
				requestParameters.starsAwarded = battleStateData.combatStarResult;
				requestParameters.battleTimeSeconds = battleStateData.battlePlayedDuration;
				requestParameters.lastWave = battleStateData.activeMissionWave;
			
				requestParameters.combatResultsLogInfo = view.combatManager.GetCombatResultsLogInfo();
			
				requestParameters.callback = OnBattleLoseSuccess;
				
				view.endMissionSignal.Dispatch(requestParameters);
				serverResponseWaitTime = 0;
				showingServerWaitSpinner = false;
				waitingForServerResponse = true;
			}
		}

		/// <summary>
		/// Every result callback calls this first. It hides the sync popup only if OnUpdateState
		/// actually showed it.
		/// </summary>
		protected void ServerResponseReceived()
		{
			waitingForServerResponse = false;
			if(showingServerWaitSpinner)
			{
				view.showServerSyncPopupSignal.Dispatch(false);
			}
		}

		/// <summary>
		/// Closing the success panel passes the server response to the view's close callback.
		/// </summary>
		protected void OnBattleWinSuccess(CompleteMissionResponse response)
		{
			ServerResponseReceived();

			AudioManager.GetInstance().PlayOneShotClip (view.resultsAudioClip);
			string resultString = LocalizationManager.GetInstance().GetString("kLang_Battle.Success");
			view.battleResultsPanel.Show(resultString, battleStateData.combatStarResult, 
			                             delegate() { view.OnResultsPanelCloseCallback(response); });
		}
		
		protected void OnBattleLoseSuccess(CompleteMissionResponse response)
		{
			ServerResponseReceived();

			AudioManager.GetInstance().PlayOneShotClip (view.resultsAudioClip);
			string resultString = LocalizationManager.GetInstance().GetString("kLang_Battle.Defeat");
			view.battleResultsFailurePanelOrg.Show(view, resultString);
			
			
		}		
		/// <summary>
		/// Closing the PvP success panel starts the scene shutdown directly instead of going
		/// through the mission close callback.
		/// </summary>
		protected void OnPvPBattleWinSuccess(long prevRank, global::jalvabex.prirovex.monocle.server.Requests.CompletePvpBattleResponse response)
		{
			ServerResponseReceived();

			AudioManager.GetInstance().PlayOneShotClip (view.resultsAudioClip);
			string resultString = LocalizationManager.GetInstance().GetString("kLang_Battle.Success");
			view.battleResultsPanel.Show(resultString, battleStateData.combatStarResult, delegate() { view.StartSceneShutdown(); } );
		}
		
		/// <summary>
		/// This is the normal PvP loss callback and also the target of the expiry delegates, which
		/// pass (0, null). It reads neither argument, and the text depends only on ranOutOfPvPTime.
		/// </summary>
		protected void OnPvPBattleLoseSuccess(long prevRank, CompletePvpBattleResponse response)
		{
			ServerResponseReceived();
			string resultString;
			if(battleStateData.ranOutOfPvPTime)
			{
				resultString = LocalizationManager.GetInstance().GetString("kLang_Battle.OutOfTime");
			} else {
				resultString = LocalizationManager.GetInstance().GetString("kLang_Battle.Defeat");
			}
			AudioManager.GetInstance().PlayOneShotClip (view.resultsAudioClip);
			view.battleResultsFailurePanelOrg.Show(view, resultString);
		}
	}
}
