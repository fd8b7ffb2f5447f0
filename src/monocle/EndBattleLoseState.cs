/*
 * Battle-lost state: after the shared setup it runs the ordinary loss handling, which ends combat,
 * records 0 stars and reports the loss to the server.
 */
using UnityEngine;

using jalvabex.prirovex.monocle.server.Requests;

using jalvabex.prirovex.sharedcomponents.audiomanager;
using jalvabex.prirovex.sharedcomponents.core;
using Vectrosity;

namespace jalvabex.prirovex.monocle
{	
	public class EndBattleLoseState : EndBattleState {
		
		public EndBattleLoseState()
		{}

		public override bool OnEnterState(BattleStageView view, BattleStageViewStateData battleStateData)
		{
			base.OnEnterState(view, battleStateData);
			
			OnLoseBattle();
			return true;
		}
	}
}
