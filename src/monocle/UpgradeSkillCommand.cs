/*
 * Upgrades one card skill optimistically: it applies the cost and the level change locally,
 * notifies listeners, then asks the server to confirm. The parameter object comes from the
 * dispatched UpgradeSkillSignal, and the callback gets a copy of the updated card.
 */
using System;
using System.Collections.Generic;
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.sharedcomponents.popupmanager;
using strange;
using strange.extensions.injector.api;
using strange.extensions.command.impl;
using strange.extensions.signal.impl;
using UnityEngine;

namespace jalvabex.prirovex.monocle
	{
	/// <summary>
	/// Payload of UpgradeSkillSignal; successCallback may be null.
	/// </summary>
	public class UpgradeSkillParams
		{
		public string cardDefID;
		public SkillDefinitionInfo skillDefinitionInfo;
		public Action<CardInfo> successCallback;

		}

	public class UpgradeSkillCommand : Command
		{
		[Inject]
		public PlayerService playerService{ get; set;}

		[Inject]
		public IAnalyticsService analyticsService {get; set;}

		[Inject]
		public UpgradeSkillParams commandParams{ get; set;}

		[Inject]
		public ShowServerSyncPopupSignal<bool> showServerSyncPopupSignal{ get; set; }

		[Inject]
		public IServerService serverService{ get; set; }

		[Inject]
		public CardRulesService cardRulesService{ get; set; }

		[Inject]
		public PlayerModelUpdatedSignal playerModelUpdatedSignal{ get; set; }

		[Inject]
		public ServerCommandFailedSignal<string, ErrorResponse> serverCommandFailedSignal{ get; set; }


		public override void Execute ()
			{
			Debug.Log ("UpgradeSkillCommand:" + commandParams.cardDefID + ":" + commandParams.skillDefinitionInfo);

			// Read before the increment below, so the costs are those for the skill's current
			// level.
			int maxLevel = playerService.GetCardStateInfo (commandParams.cardDefID).GetSkillLevel (commandParams.skillDefinitionInfo);

			// This GUID tags the local inventory change so the server response can later be
			// matched against it.
			Guid changeGuid = Guid.NewGuid ();
			PlayerModelChangesLocal playerModelChangesLocal = new PlayerModelChangesLocal ();
			CardStateInfo cardStateInfo = playerService.GetCardStateInfo (commandParams.cardDefID);
			List<CostOptionInfo> skillUpgradeCosts = cardRulesService.GetSkillUpgradeCosts (commandParams.skillDefinitionInfo, maxLevel);
			for (int i = 0; i < skillUpgradeCosts.Count; i++) {
				CostOptionInfo costOption = skillUpgradeCosts [i];
				// Costs are subtracted: a cost of 50 of some currency becomes AddItem(currency,
				// -50).
				playerModelChangesLocal.AddItem (costOption.currency, -costOption.quantity);
			}
			playerService.AddInventoryItemsToPlayerInventoryLocal (changeGuid, playerModelChangesLocal);

			// The level is raised locally before the server answers, so the UI shows the upgrade
			// at once.
			cardStateInfo.skillLevels [commandParams.skillDefinitionInfo.skillId]++;

			// The callback receives a copy of the card rather than the live state object.
			CardInfo copyOfLocalCardInfo = cardStateInfo.CopyToCardInfo ();

			playerModelUpdatedSignal.Dispatch ();
			if (commandParams.successCallback != null) {
				commandParams.successCallback (copyOfLocalCardInfo);
				}
			serverService.GetServerManager ().LevelSkill (commandParams.cardDefID, commandParams.skillDefinitionInfo.skillId, 

				(TrainCardResponse response) => 
				{
				// Success checks the local change recorded under changeGuid against the server's
				// inventory deltas.
				playerService.ValidateLocalInventoryChanges (changeGuid, response.inventoryDeltas, null);
				},
				
				(string httpError, ErrorResponse errResp) => 
				{
				// Failure shows the sync popup with false and reports the error; the local changes
				// made above stay as they are.
				showServerSyncPopupSignal.Dispatch (false);
				serverCommandFailedSignal.Dispatch (httpError, errResp);
				}
				);

			}
		}
	}
