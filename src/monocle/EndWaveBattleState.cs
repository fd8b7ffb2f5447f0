/*
 * Transitional state entered after a wave resolves. Entry stores the view and the state data and
 * blocks input. On its first update it changes to the lose state if the player did not win.
 * Otherwise it changes to the win state on the final wave or when there is no mission info, and to
 * the next-wave init state in all other cases.
 */
using jalvabex.prirovex.sharedcomponents.core;
using UnityEngine;

namespace jalvabex.prirovex.monocle
{	
	public class EndWaveBattleState : MonoBehaviour, IBattleStageState {

		private BattleStageView view;
		private BattleStageViewStateData battleStateData;

		public EndWaveBattleState()
		{}

		#region IBattleStageState implementation
		public bool OnEnterState (BattleStageView view, BattleStageViewStateData battleStateData)
		{
			Debug.LogFormat("[{0}] Successfully entered {1}.", view.GetType().Name, GetType().Name);
			this.view = view;
			this.battleStateData = battleStateData;
			view.debugRoundInfo.text = "EndWaveBattleState";
			return true;
		}
		public bool AllowUserInput()
		{
			return false;
		}

		public void OnUpdateState ()
		{	// if it's not the final wave get ready to initialize for the new wave
			if(view.combatManager.DidPlayerWin())
			{
				if(battleStateData.activeMissionInfo != null)
				{
					// Waves count from 0. With three enemy wave entries, wave 2 satisfies 2 >= 2
					// and wins the battle, while wave 1 goes on to the next wave.
					if(battleStateData.activeMissionWave >= battleStateData.activeMissionInfo.enemiesPerWave.Count - 1){
						view.ChangeBattleState(view.endBattleWinState);
					}else{
						view.ChangeBattleState(view.initNextWaveBattleState);
					}
				}
				else
				{
					view.ChangeBattleState(view.endBattleWinState);
				}
			}
			else
			{
				view.ChangeBattleState(view.endBattleLoseState);
			}
		}
		public bool OnExitState ()
		{
			Debug.LogFormat("[{0}] Successfully exited {1}.", view.GetType().Name, GetType().Name);
			return true;
		}
		
		public void OnHide ()
		{
			StopAllCoroutines();
		}
		#endregion
	}
}
