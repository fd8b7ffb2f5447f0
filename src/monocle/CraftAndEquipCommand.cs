/*
 * Applies a craft-and-equip action to the local player model first, and only then reports it to
 * the server. Execute marks the card's equipment slot as filled and recomputes the equipment stat
 * modifiers. It then deducts the crafting costs from inventory under a fresh change id, notifies
 * model listeners, and hands the equipment's boosts to the caller, all before any reply arrives.
 * The server reply later reconciles the inventory deductions by that same id and fires an FTUE
 * trigger. On error, the sync popup is dismissed and the failure is dispatched.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using strange.extensions.command.impl;
using jalvabex.prirovex.monocle.combat;
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.monocle.server;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.sharedcomponents.popupmanager;

namespace jalvabex.prirovex.monocle
{
    /// <summary>
    /// Injected input: slotIndex indexes the card's equipmentAtSlots list, and callback receives
    /// the crafted equipment's stat boosts.
    /// </summary>
    public class CraftAndEquipParams
    {
        public string equipmentItemName;
        public string cardDefId;
        public int slotIndex;
        public Action<List<StatBoostDefinition>> callback;
    }

    public class CraftAndEquipCommand : Command
    {
        [Inject]
        public CraftAndEquipParams commandParams { get; set; }
        [Inject]
        public jalvabex.prirovex.sharedcomponents.core.IServerService serverService { get; set; }
        [Inject]
        public FtueManagerService ftueManagerService { get; set; }
        [Inject]
        public PlayerService playerService { get; set; }
        [Inject]
        public PlayerModelUpdatedSignal playerModelUpdatedSignal { get; set; }
        [Inject]
        public ShowServerSyncPopupSignal<bool> showServerSyncPopupSignal { get; set; }
        [Inject]
        public EquipmentRulesService equipmentRulesService { get; set; }
        [Inject]
        public ServerCommandFailedSignal<string, ErrorResponse> serverCommandFailedSignal { get; set; }

        public override void Execute()
        {
            Debug.Log("CraftEquipmentCommand:Execute");

            // One id ties the optimistic local inventory change to the server response that later
            // validates it.
            System.Guid changeGuid = System.Guid.NewGuid();

            PlayerModelChangesLocal localChanges = new PlayerModelChangesLocal();

            EquipmentDefinition equipmentDef = equipmentRulesService.GetEquipmentDefinition(commandParams.equipmentItemName);

            CardStateInfo cardStateInfo = playerService.GetCardStateInfo(commandParams.cardDefId);
            // Set before the copy below, so the modifier recomputation sees this slot as filled.
            cardStateInfo.equipmentAtSlots[commandParams.slotIndex] = true;

            CardInfo cardInfoWithBoosts = cardStateInfo.CopyToCardInfo();
            Dictionary<SkillAction.Stats, float> equipmentModifiers = equipmentRulesService.GetStatModifersFromEquipment(cardInfoWithBoosts, cardStateInfo.cardDefinitionInfo.equipmentProgressionDefID);
            cardStateInfo.UpdateStatModifiersFromEquipment(equipmentModifiers);

            // Costs come back as item name to count. Each is negated, so spending 3 of an item
            // records a change of -3.
            Dictionary<string, int> itemsSpent = playerService.CraftSubEquipmentShoppingList(equipmentDef);
            foreach (KeyValuePair<string, int> itemCost in itemsSpent)
            {
                localChanges.AddItem(itemCost.Key, -itemCost.Value);
            }

            // Applies the deductions locally at once, tagged with changeGuid so the server
            // response can be matched to them.
            playerService.AddInventoryItemsToPlayerInventoryLocal(changeGuid, localChanges);

            playerModelUpdatedSignal.Dispatch();

            // The callback runs before the server replies, so it reflects only the optimistic
            // local state.
            if (commandParams.callback != null)
            {
                commandParams.callback(equipmentDef.boosts);
            }

            // This will be sent immediately without a queue to ensure quests and FTUE task can be completed successfully
            serverService.GetServerManager().CraftAndEquipEquipment(commandParams.equipmentItemName, commandParams.cardDefId, commandParams.slotIndex,
                (CraftEquipmentResponse response) =>
                {
                    // Reconciles the deductions recorded under changeGuid against the server's
                    // inventory deltas, then signals the FTUE step.
                    playerService.ValidateLocalInventoryChanges(changeGuid, response.inventoryDeltas, null);
                    ftueManagerService.SendTriggerForFtue(FtueSequenceData.TriggerNames.PlayerAddedEquipmentToHero);
                },
                (httpError, errResp) =>
                {
                    // On failure, the sync popup signal gets false and the HTTP error and response
                    // go to failure-signal listeners.
                    showServerSyncPopupSignal.Dispatch(false);
                    serverCommandFailedSignal.Dispatch(httpError, errResp);

                }
            );
        }
    }
}
