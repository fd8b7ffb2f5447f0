/*
 * Claims a quest optimistically. It adds the quest definition's rewards to the local inventory
 * under a fresh change id, refreshes listeners and runs the caller's callback, all before the
 * server answers. When the server confirms, the same change id is checked against the items and
 * cards the server actually awarded, the player model signal fires again and the final callback
 * runs. A server error is only forwarded through the failure signal. ClaimQuestCommandParams is
 * injected into the command and carries the quest plus both callbacks.
 */
using System;
using System.Collections.Generic;
using strange.extensions.command.impl;
using strange.extensions.injector.api;
using jalvabex.prirovex.monocle.server.Requests;


namespace jalvabex.prirovex.monocle
{
    /// <summary>
    /// Injected into ClaimQuestCommand as its argument; either callback may be null, and each
    /// receives the quest id.
    /// </summary>
    public class ClaimQuestCommandParams
    {
        public Action<string> callback;
        public Action<string> finalSuccessCallback;
        public QuestDefinitionInfo questInfo;
    }

    public class ClaimQuestCommand : Command
    {
        public ClaimQuestCommand()
            : base()
        { }

        [Inject]
        public global::jalvabex.prirovex.monocle.PlayerService playerService { get; set; }

        [Inject]
        public global::jalvabex.prirovex.sharedcomponents.core.IServerService serverService { get; set; }

        [Inject]
        public FtueManagerService ftueManagerService { get; set; }

        //params:
        [Inject]
        public ClaimQuestCommandParams parameters { get; set; }

        [Inject]
        public global::jalvabex.prirovex.sharedcomponents.core.PlayerModelUpdatedSignal playerModelUpdatedSignal { get; set; }

        [Inject]
        public global::jalvabex.prirovex.sharedcomponents.core.QuestsUpdatedSignal questsUpdatedSignal { get; set; }

        [Inject]
        public global::jalvabex.prirovex.monocle.ServerCommandFailedSignal<string, ErrorResponse> serverCommandFailedSignal { get; set; }




        public override void Execute()
        {
            UnityEngine.Debug.Log("Claiming quest " + parameters.questInfo.id);

            // The id links the optimistic local change to the later server validation, so both
            // calls must use this same value.
            Guid changeGuid = Guid.NewGuid();

            PlayerModelChangesLocal localChanges = new PlayerModelChangesLocal();
            // With no rewards, an empty change set is still registered under the id, so validation
            // has something to match.
            if (parameters.questInfo.rewards != null)
            {
                // Rewards are nested lists; every entry of every set is added, and repeated item
                // names are each passed to AddItem.
                foreach (List<LootTableEntryInfo> set in parameters.questInfo.rewards.entries)
                {
                    foreach (var item in set)
                    {
                        localChanges.AddItem(item.itemName, item.itemQuantity);
                    }
                }
            }
            playerService.AddInventoryItemsToPlayerInventoryLocal(changeGuid, localChanges);

            playerModelUpdatedSignal.Dispatch();
            questsUpdatedSignal.Dispatch();

            // Runs before the server call, so the caller sees the claimed state even if the
            // request later fails.
            if (parameters.callback != null)
            {
                parameters.callback.Invoke(parameters.questInfo.id);
            }

            serverService.GetServerManager().ClaimQuest(parameters.questInfo.id, (ClaimQuestResponse cqr) =>
            {
                ftueManagerService.ServerActionTriggered();

                // Reconciles the optimistic change with what the server granted, which may include
                // cards the local change never held.
                playerService.ValidateLocalInventoryChanges(changeGuid, cqr.itemsAwarded, cqr.cardsAwarded);
                playerModelUpdatedSignal.Dispatch();
                if (parameters.finalSuccessCallback != null)
                {
                    parameters.finalSuccessCallback.Invoke(parameters.questInfo.id);
                }
            },
            (string httpError, ErrorResponse errResp) =>
            {
                // Only the failure signal is dispatched here; neither callback runs and the local
                // change is not touched.
                this.serverCommandFailedSignal.Dispatch(httpError, errResp);
            });

        }

        protected void OnSuccess(ClaimQuestResponse cqr)
        {
            ftueManagerService.ServerActionTriggered();

            playerService.AddCardsToPlayerInventory(cqr.cardsAwarded);
            playerService.AddInventoryItemsToPlayerInventory(cqr.itemsAwarded);
            playerModelUpdatedSignal.Dispatch();
            questsUpdatedSignal.Dispatch();
            parameters.callback(cqr.claimedQuest.questID);
        }

    }
}
