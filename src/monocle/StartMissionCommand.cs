/*
 * Starts a mission on the server and, on success, opens the battle stage with the chosen squad,
 * the borrowed card and the server's combat seed. StartMissionParams carries the mission, the
 * selected character ids and two display flags, and the command receives them by injection. A
 * hiding panel stays up during the request, and each callback hides it. A battle cooldown error
 * gets its own one-button popup; any other error goes to the server command failed signal.
 */
using System;
using System.Collections.Generic;
using jalvabex.prirovex.monocle;
using jalvabex.prirovex.monocle.server;
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.sharedcomponents.audiomanager;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.sharedcomponents.popupmanager;
using strange.extensions.command.impl;
using strange.extensions.signal.impl;
using UnityEngine;

namespace jalvabex.prirovex.monocle
{
    public class StartMissionParams
    {
        public MissionDefinitionInfo missionInfo;               //Mission that is being played
        public List<string> charactersUsed = new List<string>();            //List of characters that were selected to play the mission
        /// <summary>
        /// Both flags default to false and are copied unchanged into the battle stage params.
        /// </summary>
        public bool preventPlayerTag;
        public bool hideWaveAndEnvironmentData;
        public BorrowCardInfo borrowed;
    }

    public class StartMissionCommand : Command
    {
        [Inject]
        public StartMissionParams commandParams { get; set; }

        [Inject]
        public PlayerService playerService { get; set; }

        [Inject]
        public IAnalyticsService analyticsService { get; set; }

        [Inject]
        public CampaignsService campaignService { get; set; }

        [Inject]
        public EquipmentRulesService equipmentRulesService { get; set; }

        [Inject]
        public CardDefinitionService cardDefinitionService { get; set; }

        [Inject]
        public IServerService serverService { get; set; }

        [Inject]
        public CardRulesService cardRulesService { get; set; }

        [Inject]
        public PlayerModelUpdatedSignal playerModelUpdatedSignal { get; set; }

        [Inject]
        public ShowPopup1ChoiceSignal<Panel1ChoiceInfo> showPopup1Signal { get; set; }

        [Inject]
        public ShowServerSyncPopupSignal<bool> showServerSyncPopupSignal { get; set; }

        [Inject]
        public ShowHidingPanelPopupSignal<bool> showHidingPanelPopupSignal { get; set; }

        [Inject]
        public ShowBattleStageViewSignal<BattleStageViewParams> showBattleStageViewSignal { get; set; }

        [Inject]
        public ServerCommandFailedSignal<string, ErrorResponse> serverCommandFailedSignal { get; set; }

        public override void Execute()
        {
            Debug.Log("StartMissionCommand:Execute missionInfo.id:" + commandParams.missionInfo.id);

            showHidingPanelPopupSignal.Dispatch(true);

            // Start the mission and get the seed from the response
            serverService.GetServerManager().StartMission(commandParams.missionInfo.id, commandParams.charactersUsed, commandParams.borrowed,
                response =>
                {
                    // Update the player's prior squad
                    CampaignDefinitionInfo campaignInfo = campaignService.GetCampaignForMission(commandParams.missionInfo.id);
                    // A mission with no campaign stores its prior squad under an empty campaign
                    // id.
                    string campaginId = (campaignInfo == null) ? String.Empty : campaignInfo.id;
                    playerService.UpdatePlayerPriorSquad(campaginId, commandParams.charactersUsed);

                    playerService.SetInventoryItemValues(response.resultInventory);

                    // The model update is signalled before the battle view opens.
                    playerModelUpdatedSignal.Dispatch();

                    BattleStageViewParams vp = new BattleStageViewParams();

                    // Card states are gathered in selection order, and each gets its definition id
                    // set to the selected id before it is added.
                    for (int i = 0; i < commandParams.charactersUsed.Count; i++)
                    {
                        CardStateInfo csi = playerService.GetCardStateInfo(commandParams.charactersUsed[i]);
                        csi.cardDefinitionID = commandParams.charactersUsed[i];

                        vp.playerList.Add(csi);
                    }

                    vp.borrowed = commandParams.borrowed;
                    vp.preventPlayerTag = commandParams.preventPlayerTag;
                    vp.hideWaveAndEnvironmentData = commandParams.hideWaveAndEnvironmentData;
                    vp.combatSeed = response.seed;
                    vp.missionInfo = commandParams.missionInfo;

                    showBattleStageViewSignal.Dispatch(vp);
                    // Hidden only after the battle view signal, so the panel stays up across the
                    // switch.
                    showHidingPanelPopupSignal.Dispatch(false);
                }, (httpError, errResp) =>
                {
                    showServerSyncPopupSignal.Dispatch(false);
                    // Both popups are hidden before the error is reported.
                    showHidingPanelPopupSignal.Dispatch(false);

                    // Matches the server's error code string exactly.
                    if (errResp.err == "ERR_BATTLE_COOLDOWN")
                    {
                        var param = new Panel1ChoiceInfo();
                        param.titleText = LocalizationManager.GetInstance().GetString("kLang_Battle.ErrBattleCooldownTitle");
                        param.descriptionText = LocalizationManager.GetInstance().GetString("kLang_Battle.ErrBattleCooldownMessage");
                        param.confirmButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Ok");
                        // The callback is empty, so confirming does nothing beyond what the popup
                        // itself does.
                        param.callback = delegate() {};
                        showPopup1Signal.Dispatch(param);
                    }
                    else
                    {
                        serverCommandFailedSignal.Dispatch(httpError, errResp);
                    }
                }
            );
        }
    }

    /// <summary>
    /// Generic signal with one payload of type T; MissionItemOrg dispatches it with
    /// StartMissionParams.
    /// </summary>
    public class StartMissionSignal<T> : Signal<T>
    {
    }
}
