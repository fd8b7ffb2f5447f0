/*
 * Battle-won state: it plays the victory UI sound, runs the shared setup, and then OnWinBattle,
 * which scores stars and reports the win to the server.
 */
using UnityEngine;

using jalvabex.prirovex.sharedcomponents.audiomanager;
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle
{	
	public class EndBattleWinState : EndBattleState {
		
		public EndBattleWinState()
		{}
		
		public override bool OnEnterState(BattleStageView view, BattleStageViewStateData battleStateData)
		{
            AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Combat_Victory);

			base.OnEnterState (view, battleStateData);

			OnWinBattle();
			return true;
		}
	}
}
