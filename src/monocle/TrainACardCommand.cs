/*
 * Trains a card locally before the server answers. For each training item, the card gains that
 * item's tier XP times its count. The XP is capped at max-level XP and the level is recomputed
 * from it. Item and gold deductions are collected under a new Guid, applied to the local inventory
 * and announced, and the caller's callback receives the previous level and a CardInfo copy. The
 * TrainCard request then goes out. Its success handler reconciles the server's inventory deltas
 * against that Guid, and its failure handler only dispatches the failure signal.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using strange.extensions.command.impl;
using strange.extensions.signal.impl;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.monocle;
using jalvabex.prirovex.monocle.server;
using jalvabex.prirovex.sharedcomponents;
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.sharedcomponents.popupmanager;

namespace jalvabex.prirovex.monocle
{
	/// <summary>
	/// trainingItemsToApply maps item name to count, and goldUsed is deducted as given.
	/// </summary>
	public class TrainACardParams
	{
		public string cardDefinitionID;
		public int goldUsed;
		public Dictionary<string, int> trainingItemsToApply;
		public Action<int, CardInfo> callback;
		
		public TrainACardParams() {}
	}
	
	public class TrainACardCommand : Command
	{
		public TrainACardCommand() {}

		[Inject]
		public PlayerService playerService { get; set; }

		[Inject]
		public TrainACardParams commandParams { get; set; }
		
		[Inject]
		public IServerService serverService { get; set; }
		
		[Inject]
		public PlayerModelUpdatedSignal playerModelUpdatedSignal { get; set; }

		[Inject]
		public ShowServerSyncPopupSignal<bool> showServerSyncPopupSignal { get; set; }

		[Inject]
		public EquipmentRulesService equipmentRulesService { get; set; }

		[Inject]
		public CardRulesService cardRulesService { get; set; }
		
		[Inject]
		public FtueManagerService ftueManagerService { get; set; }

		[Inject]
		public ServerCommandFailedSignal<string, ErrorResponse> serverCommandFailedSignal { get; set; }
		
		public override void Execute()
		{
			Debug.Log("TrainACardCommand:Execute CardID:" + commandParams.cardDefinitionID + " commandParams.trainingItemsToApply:" + commandParams.trainingItemsToApply);

			var playerCardStateInfo = playerService.GetCardStateInfo(commandParams.cardDefinitionID);
			// Captured before any XP is added, so the callback can compare old and new levels.
			var prevLevel = playerCardStateInfo.level;

			// Tags this batch of local changes so ValidateLocalInventoryChanges can match the
			// server's deltas to it later.
			var changeGuid = Guid.NewGuid();
			var playerModelChanges = new PlayerModelChangesLocal();

			foreach (var trainItemCost in commandParams.trainingItemsToApply)
			{
				// First update the card locally.
				var trainingTier = MonocleGameConstants.GetTrainingTierFromTrainingItemName(trainItemCost.Key);
				var xpForTrainItem = cardRulesService.GetXpForTrainingItemAtTier(trainingTier);
				// A tier worth 50 XP applied 3 times adds 150 XP.
				playerCardStateInfo.xp += xpForTrainItem * trainItemCost.Value;

				// Subtract an inventory change to this item as well.
				playerModelChanges.AddItem(trainItemCost.Key, -trainItemCost.Value);
			}
			
			// Snap the Card to a valid amount of XP
			var xpAtMaxLevel = cardRulesService.GetXPForLevel(playerService.GetMaxCharacterLevel());
			if (playerCardStateInfo.xp > xpAtMaxLevel) { playerCardStateInfo.xp = xpAtMaxLevel; }
			
			// Level is derived from the capped XP, so it cannot exceed the player's max character
			// level.
			playerCardStateInfo.level = cardRulesService.GetLevelForXP(playerCardStateInfo.xp);

			// Consume Gold in local inventory
			playerModelChanges.AddItem("Gold", -commandParams.goldUsed);

			// Apply all the changes from training.
			playerService.AddInventoryItemsToPlayerInventoryLocal(changeGuid, playerModelChanges);
			
			// Dispatched before the server replies, so listeners see the locally trained state.
			playerModelUpdatedSignal.Dispatch();

			CardInfo sCard = playerCardStateInfo.CopyToCardInfo();

			if (commandParams.callback != null)
			{
				commandParams.callback(prevLevel, sCard);
			}

			serverService.GetServerManager().TrainCard(
				commandParams.cardDefinitionID, 
				commandParams.trainingItemsToApply,
				response => {
					ftueManagerService.ServerActionTriggered();
					playerService.ValidateLocalInventoryChanges(changeGuid, response.inventoryDeltas, null);
				},
				(httpError, errResp) => {
					// The local XP and inventory changes applied above are not reverted in this
					// handler.
					serverCommandFailedSignal.Dispatch(httpError, errResp); 
				}
			);
		}			
	}

	public class TrainACardSignal<T> : Signal<T>
	{
		public TrainACardSignal () {}
	}
}
