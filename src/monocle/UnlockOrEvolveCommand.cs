/*
 * Unlocks or evolves a card, waiting for the server instead of changing state locally first. A
 * sync popup is shown, and the card's current evolution level is recorded, or 0 if the player has
 * no card state yet. On success, the server's inventory values and card replace the local ones, an
 * FTUE trigger fires when a card comes back, listeners are notified, the popup is hidden and the
 * callback receives the previous level and the returned card. On failure, the popup is hidden and
 * the failure signal is dispatched.
 */
using System;
using strange.extensions.context.api;
using strange.extensions.command.impl;
using strange.extensions.signal.impl;
using jalvabex.prirovex.monocle;
using jalvabex.prirovex.sharedcomponents;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.monocle.server;
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.sharedcomponents.popupmanager;
using UnityEngine;

namespace jalvabex.prirovex.monocle
{
	public class UnlockOrEvolveParams
	{
		public string cardDefinitionID;
		public Action<int, CardInfo> callback;
		
		public UnlockOrEvolveParams() {}
	}

	public class UnlockOrEvolveCommand : Command
	{
		public UnlockOrEvolveCommand() {}

		[Inject]
		public PlayerService playerService { get; set; }
		
		[Inject]
		public UnlockOrEvolveParams commandParams { get; set; }
		
		[Inject]
		public IServerService serverService { get; set; }
		
		[Inject]
		public FtueManagerService ftueManagerService { get; set; }
		
		[Inject]
		public PlayerModelUpdatedSignal playerModelUpdatedSignal { get; set; }
		
		[Inject]
		public ShowServerSyncPopupSignal<bool> showServerSyncPopupSignal { get; set; }
		
		[Inject]
		public ServerCommandFailedSignal<string, ErrorResponse> serverCommandFailedSignal { get; set; }
				
		public override void Execute()
		{
			showServerSyncPopupSignal.Dispatch(true);

			var card = playerService.GetCardStateInfo(commandParams.cardDefinitionID);
			int prevLevel = 0;
			// A missing card makes the callback receive 0 as the previous level.
			if (card != null) // will be null if first evolve
			{
				prevLevel = card.evoLevel;
			}

			serverService.GetServerManager().UnlockOrEvolveCard(commandParams.cardDefinitionID, 
			response => 
			{
				// Inventory and card are written before playerModelUpdatedSignal so listeners read
				// the server's state.
				playerService.SetInventoryItemValues(response.resultInventory);
				playerService.UpdateCardInPlayerInventory(response.unlockedCard);
				
				if (response.unlockedCard != null)
				{
					ftueManagerService.SendTriggerForFtue(FtueSequenceData.TriggerNames.PlayerUnlockedCard);
				}
				
				playerModelUpdatedSignal.Dispatch();

				showServerSyncPopupSignal.Dispatch(false);

				if (commandParams.callback != null)
				{
					commandParams.callback(prevLevel, response.unlockedCard);
				}
			}, 
			(httpError, errResp) => 
			{
				// The popup is hidden on both paths, so the sync popup shown at the start is
				// always closed.
				showServerSyncPopupSignal.Dispatch(false);
				serverCommandFailedSignal.Dispatch(httpError, errResp);
			});
		}			
	}

	public class UnlockOrEvolveSignal<T> : Signal<T>
	{
		public UnlockOrEvolveSignal () {}
	}
}
