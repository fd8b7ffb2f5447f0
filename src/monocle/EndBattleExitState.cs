/*
 * End state for leaving a battle early. It replaces the shared loss handling with a variant that
 * records -1 stars and does not switch autoplay off. It still ends combat and hides the states. It
 * then reports to the server through the PvP or the mission end signal, and its callbacks show the
 * failure panel and play the results clip.
 */
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.sharedcomponents.audiomanager;
using jalvabex.prirovex.sharedcomponents.core;
using UnityEngine;

namespace jalvabex.prirovex.monocle
{	
	public class EndBattleExitState : EndBattleState {
	
		public EndBattleExitState()
		{}

		/// <summary>
		/// base.OnEnterState must run first because it stores view and battleStateData, which
		/// OnLoseBattle reads.
		/// </summary>
		public override bool OnEnterState(BattleStageView view, BattleStageViewStateData battleStateData)
		{
			base.OnEnterState(view, battleStateData);

			OnLoseBattle();
			return true;
		}

		public override void OnLoseBattle()
		{
			view.combatManager.EndCombat(battleStateData.totalAutoplayTime);
			foreach(BattleStageCharacterOrg viewCard in view.battleStateData.modelToViewCardStateDict.Values)
			{
				viewCard.DestroyStatusOrg();
			}

			battleStateData.combatHasEnded = true;
			view.battleOverlay.gameObject.SetActive(false);
			CalculateBattleTimeElapsed();
			// -1 sets an early exit apart from an ordinary loss, which sends 0 stars.
			battleStateData.combatStarResult = -1;
			view.HideStates ();
			
			// A non-empty pvpOpponentID selects the PvP request; otherwise the request goes to the
			// active mission, which must be non-null.
			if(!string.IsNullOrEmpty(battleStateData.pvpOpponentID)) {
				EndPvPBattleParams requestParameters = new EndPvPBattleParams();
				requestParameters.combatSeed = battleStateData.combatSeed;
				requestParameters.opponentID = battleStateData.pvpOpponentID;
				requestParameters.starsAwarded = battleStateData.combatStarResult;
				requestParameters.battleTimeSeconds = battleStateData.battlePlayedDuration;
				requestParameters.callback = OnPvPBattleExitSuccess;
				
				requestParameters.combatResultsLogInfo = view.combatManager.GetCombatResultsLogInfo();

				// If the server reports the PvP battle as expired, the flag is set before the
				// shared loss callback runs, so it shows the out-of-time text.
				requestParameters.battleExpiredCallback = 
					delegate {
						battleStateData.ranOutOfPvPTime = true;
						OnPvPBattleLoseSuccess(0, null);

					};
				
				view.endPvPBattleSignal.Dispatch(requestParameters);
				// These reset the timer that OnUpdateState uses to decide when to show the server
				// sync popup.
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
				requestParameters.callback = OnBattleExitSuccess;
				
				requestParameters.combatResultsLogInfo = view.combatManager.GetCombatResultsLogInfo();
				
				view.endMissionSignal.Dispatch(requestParameters);
				serverResponseWaitTime = 0;
				showingServerWaitSpinner = false;
				waitingForServerResponse = true;
			}
		}
		
		/// <summary>
		/// ServerResponseReceived runs before the panel so that any sync popup is dismissed first.
		/// </summary>
		protected void OnBattleExitSuccess(CompleteMissionResponse response)
		{
			ServerResponseReceived();

			string resultString = LocalizationManager.GetInstance().GetString("kLang_Battle.Defeat");
			view.battleResultsFailurePanelOrg.Show(view, resultString);
			
			
			AudioManager.GetInstance().PlayOneShotClip (view.resultsAudioClip);
		}		
		/// <summary>
		/// Shows the out-of-time text instead of the defeat text when the expiry callback has
		/// already set ranOutOfPvPTime.
		/// </summary>
		protected void OnPvPBattleExitSuccess(long prevRank, CompletePvpBattleResponse response)
		{
			ServerResponseReceived();
			string resultString = LocalizationManager.GetInstance().GetString("kLang_Battle.Defeat");
			if(battleStateData.ranOutOfPvPTime) {
				resultString = LocalizationManager.GetInstance().GetString("kLang_Battle.OutOfTime");
			}
			view.battleResultsFailurePanelOrg.Show(view, resultString);
			
			AudioManager.GetInstance().PlayOneShotClip (view.resultsAudioClip);
		}
	}
}
