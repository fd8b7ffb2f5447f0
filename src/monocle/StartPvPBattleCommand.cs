/*
 * Asks the server to start an island PvP battle and, on success, opens the battle stage. A hiding
 * panel popup is shown during the request and taken down on both outcomes. On success the squad is
 * saved as the prior squad and the inventory is replaced from the response. A
 * BattleStageViewParams is built from the player's squad cards, the opponent's cards and the
 * response's expiry time, seed and set name. Known error codes become localized message keys for
 * the optional error callback; any other error is only logged.
 */
using System.Collections.Generic;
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
	public class StartPvPBattleParams
	{
        /// <summary>
        /// Card IDs of the player's squad. They are sent to the server, and the success handler
        /// looks each one up in the player service in the same order.
        /// </summary>
        public List<string> squadIDs = new List<string>();
        /// <summary>
        /// Receives a localization key, not a raw server error code.
        /// </summary>
        public System.Action<string> errorCallback;
        public string opponentID;
        public long playerCurrentRank;
        public long opponentCurrentRank;
    }

	public class StartPvPBattleCommand : Command 
	{
		[Inject]
		public PlayerService playerService { get; set; }

		[Inject]
		public jalvabex.prirovex.sharedcomponents.core.IAnalyticsService analyticsService { get; set; }

		[Inject]
		public StartPvPBattleParams commandParams { get; set; }

		[Inject]
		public IServerService serverService { get; set; }
		
		[Inject]
		public ShowPopup1ChoiceSignal<Panel1ChoiceInfo> showPopup1Signal { get; set; }

		[Inject]
		public ShowHidingPanelPopupSignal<bool> showHidingPanelPopupSignal { get; set; }

		[Inject]
		public ShowBattleStageViewSignal<BattleStageViewParams> showBattleStageViewSignal { get; set; }

		[Inject]
		public PlayerModelUpdatedSignal playerModelUpdatedSignal { get; set; }

		[Inject]
		public CardDefinitionService cardDefinitionService { get; set; }

		[Inject]
		public CardRulesService cardRulesService { get; set; }

		[Inject]
		public EquipmentRulesService equipmentRulesService { get; set; }

		[Inject]
		public SetRulesService setRulesService { get; set; }

		public override void Execute()
		{
			Debug.Log("StartPvPBattleCommand:Execute");
			showHidingPanelPopupSignal.Dispatch(true);
			
			serverService.GetServerManager().StartIslandPvpBattle(
				commandParams.opponentID,
				commandParams.squadIDs,
				commandParams.playerCurrentRank,
				commandParams.opponentCurrentRank,
			(StartPvpBattleResponse response) =>
			{
				// The squad is saved as the prior squad only after the server accepts the battle,
				// so a rejected start leaves the previous one.
				playerService.UpdatePlayerPriorPvPSquad(commandParams.squadIDs);
				playerService.SetInventoryItemValues(response.resultInventory);
			    playerModelUpdatedSignal.Dispatch();

				var battleStageViewParams = new BattleStageViewParams();

				// Player cards come from the player's own state, while opponent cards below are
				// rebuilt from the response.
				for (int i = 0; i < commandParams.squadIDs.Count; i ++)
				{
					CardStateInfo currentPlayerCard = playerService.GetCardStateInfo(commandParams.squadIDs[i]);
					battleStageViewParams.playerList.Add(currentPlayerCard);
				}
				// Each opponent card is converted to a CardStateInfo using its definition, its
				// level from XP and its equipment modifiers, in the same way
				// PvPIslandHexOrg.SetPlayerInfo builds them.
				for (int i = 0; i < response.opponentEntry.cards.Count; i ++)
				{
					CardInfo cardPlayer = response.opponentEntry.cards[i];
					CardStateInfo enemy = new CardStateInfo();
					CardDefinitionInfo cardDef = cardDefinitionService.GetCardDefinition(cardPlayer.cardID);
		            Dictionary<SkillAction.Stats, float> equipmentStatMods = equipmentRulesService.GetStatModifersFromEquipment(cardPlayer, cardDef.equipmentProgressionDefID);
					enemy.PopulateFromCardInfo(cardPlayer, cardDef, cardRulesService.GetLevelForXP(cardPlayer.xp), equipmentStatMods, string.Empty);
					battleStageViewParams.pvpEnemyList.Add(enemy);
				}
				battleStageViewParams.pvpOpponentID = commandParams.opponentID;
				battleStageViewParams.pvpCombatExpiredTime = response.combatExpiryTimestamp;
				// The server's seed is passed to the battle stage as its combatSeed.
				battleStageViewParams.combatSeed = response.seed;
				battleStageViewParams.pvpSetName = setRulesService.GetPvPSetName(response.opponentEntry.islandPvpTerritoryName);
				showBattleStageViewSignal.Dispatch(battleStageViewParams);
				// The popup is hidden only after the battle stage signal has been dispatched.
				showHidingPanelPopupSignal.Dispatch(false);
			},
			(string httpError, ErrorResponse errResp) =>
			{
				string err = errResp == null ? null : errResp.err;
				Debug.Log("StartPvPBattleCommand:ErrorResponse:" + err);
				// Example: an error response whose code is ERR_BATTLE_COOLDOWN passes
				// kLang_Battle.ErrBattleCooldownMessage to the callback. An unlisted code, or no
				// error response at all, logs an error and never calls the callback.
				if (err == "ERR_PLAYER_ENGAGED")
				{
					if (commandParams.errorCallback != null)
					{
						commandParams.errorCallback("kLang_PvP.PlayerEngaged");
					}
				}
				else if (err == "ERR_OPPONENT_ENGAGED")
				{
					if (commandParams.errorCallback != null)
					{
						commandParams.errorCallback("kLang_PvP.OpponentEngaged");
					}
				}
				else if (err == "ERR_PLAYER_RANK_VALIDATION_FAILED")
				{
					if (commandParams.errorCallback != null)
					{
						commandParams.errorCallback("kLang_PvP.PlayerRankFailed");
					}
				}
				else if (err == "ERR_OPPONENT_RANK_VALIDATION_FAILED")
				{
					if (commandParams.errorCallback != null)
					{
						commandParams.errorCallback("kLang_PvP.OpponentRankFailed");
					}
				}
				else if (err == "ERR_BATTLE_COOLDOWN")
				{
					if (commandParams.errorCallback != null)
					{
						commandParams.errorCallback("kLang_Battle.ErrBattleCooldownMessage");
					}
				}
				else
				{
					Debug.LogError(string.Format("Http Error: {0}, ErrResp: {1}", httpError, errResp == null ? "<none>" : errResp.err));
				}

				// Runs after every error branch, so the popup is hidden whether or not the
				// callback fired.
				showHidingPanelPopupSignal.Dispatch(false);
			});
		}
	}

	public class StartPvPBattleSignal<T> : Signal<T>
	{}
}
