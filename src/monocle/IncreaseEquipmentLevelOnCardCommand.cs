/*
 * Raises a card's equipment level locally and then tells the server. Execute clears every
 * equipment slot flag on the card and increments equipmentLevel. It recomputes equipment stat
 * modifiers from a fresh copy, notifies model listeners, and passes that copy to the optional
 * callback, all before the server call. The success handler is empty; an error is logged and the
 * sync popup signal is dispatched with false.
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
    /// callback receives the card copy made after the level increase, with all slots cleared.
    /// </summary>
    public class IncreaseEquipmentLevelOnCardParams
    {
        public string cardDefID;
        public Action<CardInfo> callback;
    }

    public class IncreaseEquipmentLevelOnCardCommand : Command
    {
        [Inject]
        public IncreaseEquipmentLevelOnCardParams commandParams { get; set; }
        [Inject]
        public jalvabex.prirovex.sharedcomponents.core.IServerService serverService { get; set; }
        [Inject]
        public PlayerService playerService { get; set; }
        [Inject]
        public EquipmentRulesService equipmentRulesService { get; set; }
        [Inject]
        public jalvabex.prirovex.sharedcomponents.core.IAnalyticsService analyticsService { get; set; }
        [Inject]
        public PlayerModelUpdatedSignal playerModelUpdatedSignal { get; set; }
        [Inject]
        public ShowServerSyncPopupSignal<bool> showServerSyncPopupSignal { get; set; }
        
        public override void Execute()
        {
            Debug.Log("IncreaseEquipmentLevelOnCardCommand:Execute");

            CardStateInfo cardStateInfo = playerService.GetCardStateInfo(commandParams.cardDefID);

            // Every slot is emptied on level up, so a card with 4 filled slots has none filled at
            // the new level.
            for(int i = 0; i < cardStateInfo.equipmentAtSlots.Count; ++i)
            {
                cardStateInfo.equipmentAtSlots[i] = false;
            }

            cardStateInfo.equipmentLevel++;

            // The copy is taken after the reset and increment, so modifiers are computed for the
            // new level with no slots filled.
            CardInfo cardInfoWithBoosts = cardStateInfo.CopyToCardInfo();
            Dictionary<SkillAction.Stats, float> equipmentModifiers = equipmentRulesService.GetStatModifersFromEquipment(cardInfoWithBoosts, cardStateInfo.cardDefinitionInfo.equipmentProgressionDefID);
            cardStateInfo.UpdateStatModifiersFromEquipment(equipmentModifiers);

            playerModelUpdatedSignal.Dispatch();

            if (commandParams.callback != null)
            {
                commandParams.callback(cardInfoWithBoosts);
            }
            
            // Sent after the local update and callback; the empty success handler leaves the local
            // changes as the only state applied.
            serverService.GetServerManager().IncreaseCardEquipmentLevel(commandParams.cardDefID,
                (IncreaseEquipmentLevelResponse response) =>
                { 
                },
                (httpError, errResp) =>
                {
                    Debug.LogError(string.Format("Http Error: {0}, ErrResp: {1}", httpError, errResp == null ? "<none>" : errResp.err));
                    showServerSyncPopupSignal.Dispatch(false);
                }
            );
        }
    }
}
