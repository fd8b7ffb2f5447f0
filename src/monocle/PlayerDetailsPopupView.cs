/*
 * Profile popup for any player. It opens either with a player ID, in which case it fetches the
 * profile from the server, or with a profile already loaded. Both paths end in
 * PopulateWithPlayerData, which fills the labels, rebuilds the squad row and decides which buttons
 * appear. The shown profile is kept in currentPlayerInfo, which the rename and guild-invite
 * handlers read, so those handlers depend on a populate having happened first. A rename goes from
 * a text input popup to the name-change signal, whose callbacks report the result. An invite is
 * confirmed in a two-choice popup and then sent through the invite signal.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using strange.extensions.mediation.impl;
using jalvabex.prirovex.monocle.server;
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.monocle.combat;
using jalvabex.prirovex.sharedcomponents.audiomanager;
using jalvabex.prirovex.sharedcomponents.popupmanager;

namespace jalvabex.prirovex.monocle
{
    public class PlayerDetailsPopupView : View
    {
        [Inject]
        public MonocleAssetsManagementService assetsMgtService { get; set; }
        [Inject]
        public PlayerService playerService { get; set; }
        [Inject]
        public IServerService serverService { get; set; }
        [Inject]
        public CardDefinitionService cardDefinitionService { get; set; }
        [Inject]
        public FtueManagerService ftueManagerService { get; set; }
        [Inject]
        public CardRulesService cardRulesService { get; set; }
        [Inject]
        public PlayerRulesService playerRulesService { get; set; }
        [Inject]
        public EquipmentRulesService equipmentRulesService { get; set; }
        [Inject]
        public NativePlatformAuthService nativePlatformAuthService { get; set; }
        [Inject]
        public ShowPopupTextInputSignal<PanelTextInputParams> showPopupTextInputSignal { get; set; }
        [Inject]
        public ChangePlayerNameSignal<ChangePlayerNameParams> changePlayerNameSignal { get; set; }
        [Inject]
        public ShowPopup1ChoiceSignal<Panel1ChoiceInfo> showPopup1Signal { get; set; }
        [Inject]
        public ShowPopup2ChoiceSignal<Panel2ChoiceInfo> showPopup2Signal { get; set; }
        [Inject]
        public ShowServerSyncPopupSignal<bool> showServerSyncPopupSignal { get; set; }
        [Inject]
        public InvitePlayerToGuildSignal<InvitePlayerToGuildParams> invitePlayerToGuildSignal { get; set; }

        [SerializeField]
        private GameObject dataParent;
        [SerializeField]
        private TMP_Text nameLabel;
        [SerializeField]
        private TMP_Text levelLabel;
        [SerializeField]
        private TMP_Text fiendCodeLabel;
        [SerializeField]
        private TMP_Text guildNameLabel;
        [SerializeField]
        private TMP_Text noSquadLabel;
        [SerializeField]
        private Transform squadContentParent;
        [SerializeField]
        private CharacterCarouselItem characterCarouselItemPrefab;
        [SerializeField]
        private Button guildButton;
        [SerializeField]
        private Button achievementButton;
        [SerializeField]
        private Image googePlayIcon;
        [SerializeField]
        private Image gamecenterIcon;

        /// <summary>
        /// Holds the profile most recently passed to PopulateWithPlayerData. It is null until the
        /// first populate, and OnPlayerNameButton and the invite methods dereference it.
        /// </summary>
        private PlayerInfo currentPlayerInfo;

        public PlayerDetailsPopupView()
        {
        }

        /// <summary>
        /// The mediator calls this on the start signal. It turns googePlayIcon on and
        /// gamecenterIcon off.
        /// </summary>
        public virtual void Init()
        {
            googePlayIcon.gameObject.SetActive(true);
            gamecenterIcon.gameObject.SetActive(false);
        }

        /// <summary>
        /// Escape closes the popup. OnCancelButton deactivates the object, so Update stops running
        /// after the first frame in which the key is held.
        /// </summary>
        void Update()
        {
            if (Input.GetKey(KeyCode.Escape))
            {
                OnCancelButton();
            }
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Shows the popup at once with the data section hidden and fills it when the server reply
        /// arrives. A failed request leaves the popup open with the data section still hidden.
        /// </summary>
        public void PopulateAndShow(string playerId)
        {
            gameObject.SetActive(true);
            dataParent.SetActive(false);

            serverService.GetServerManager().GetOtherPlayer(playerId, (GetOtherPlayerResponse response) =>
                {
                    PopulateWithPlayerData(response.playerInfo);
                }, (string httpError, ErrorResponse errResp) => {});
        }

        public void PopulateAndShowWithProfile(PlayerInfo playerInfo)
        {
            gameObject.SetActive(true);
            PopulateWithPlayerData(playerInfo);
        }

        /// <summary>
        /// Fills every field from playerInfo and rebuilds the squad row. The achievement button
        /// appears only on the local player's own profile, and only while native platform auth
        /// reports the player as signed in.
        /// </summary>
        public void PopulateWithPlayerData(PlayerInfo playerInfo)
        {
            dataParent.SetActive(true);
            currentPlayerInfo = playerInfo;
            nameLabel.text = playerInfo.name;
            levelLabel.text = playerInfo.level.ToString();
            fiendCodeLabel.text = playerInfo.friendCode;

            bool showAchievementButton = playerInfo.id == playerService.GetPlayerID() &&
                                          nativePlatformAuthService.util.IsAuthenticated();
            achievementButton.gameObject.SetActive(showAchievementButton);

            // In both branches of this block guildButton ends up hidden. The guild admin check
            // below is the only place that turns it on.
            if (!String.IsNullOrEmpty(playerInfo.guildID))
            {
                guildNameLabel.text = playerInfo.guildName;

                if (playerService.GetPlayerID().Equals(playerInfo.id))
                {
                    guildButton.gameObject.SetActive(false);
                }
                else
                {
                    guildButton.gameObject.SetActive(false);
                }
            }
            else
            {
                guildNameLabel.text = LocalizationManager.GetInstance().GetString("kLang_Guild.NoGuild");
                guildButton.gameObject.SetActive(false);
            }

            // Example: the local player administers guild A. Viewing a player with no guild, or a
            // player in guild B, shows the invite button. Viewing a member of guild A leaves it
            // hidden.
            if (playerService.HasGuild() && playerService.IsPlayerGuildAdmin())
            {
                // Invite is available if this player is a guild admin and this player is not in my guild
                if (playerInfo.guildID == null || !playerInfo.guildID.Equals(playerService.GetPlayerGuildInfo().id))
                    guildButton.gameObject.SetActive(true);
            }

            // Removes the previous squad entries so that repeated opens do not stack items.
            for (int i = 0; i < squadContentParent.childCount; i++)
            {
                UnityEngine.Object.Destroy(squadContentParent.GetChild(i).gameObject);
            }

            if (playerService.GetPlayerID().Equals(playerInfo.id))
            {
                // If we're showing the profile for local player, then there is always a team, so we're
                //  just using the last lineup used for PVP
                List<CardStateInfo> cards = playerService.GetPrevCharactersUsedForPvP();
                // Each local card already carries its full state, so it goes straight into a new,
                // unselected carousel item.
                for (int i = 0; i < cards.Count; i++)
                {
                    CardStateInfo cardStateInfo = cards[i];
                    CardDefinitionInfo cardDefInfo = cardDefinitionService.GetCardDefinition(cardStateInfo.cardDefinitionID);
                    CharacterCarouselItem characterCarouselItem = Instantiate<CharacterCarouselItem>(characterCarouselItemPrefab, squadContentParent);
                    characterCarouselItem.transform.localScale = Vector3.one;
                    characterCarouselItem.SetCardStateInfo(assetsMgtService, cardRulesService, equipmentRulesService, cardDefInfo, cardStateInfo, 0, false, false, false);
                    characterCarouselItem.SetSelectedState(false);
                }
            }
            else
            {
                // Viewing profile for a different player. Only show cards if they set up a team anytime in the past.
                for (int i = 0; i < playerInfo.pvpSquad.Count; i++)
                {
                    // Another player's cards arrive as raw CardInfo. A CardStateInfo is built from
                    // the card's XP-derived level and its equipment stat modifiers, so these items
                    // display the same way as the local player's.
                    CardInfo cardInfo = playerInfo.pvpSquad[i];
                    CardDefinitionInfo cardDefInfo = cardDefinitionService.GetCardDefinition(cardInfo.cardID);
                    CharacterCarouselItem characterCarouselItem = Instantiate<CharacterCarouselItem>(characterCarouselItemPrefab, squadContentParent);
                    characterCarouselItem.transform.localScale = Vector3.one;

                    CardStateInfo cardStateInfo = new CardStateInfo();
                    Dictionary<SkillAction.Stats, float> statModifierMap = equipmentRulesService.GetStatModifersFromEquipment(cardInfo, cardDefInfo.equipmentProgressionDefID);

                    cardStateInfo.PopulateFromCardInfo(
                        cardInfo,
                        cardDefInfo,
                        cardRulesService.GetLevelForXP(cardInfo.xp),
                        statModifierMap,
                        string.Empty
                    );
                    characterCarouselItem.SetCardStateInfo(
                        assetsMgtService,
                        cardRulesService,
                        equipmentRulesService,
                        cardDefInfo,
                        cardStateInfo,
                        0,
                        false,
                        false,
                        false
                    );
                    characterCarouselItem.SetSelectedState(false);
                }
            }

            // noSquadLabel is shown when squadContentParent reports no children.
            noSquadLabel.gameObject.SetActive(squadContentParent.childCount == 0);

            // Tells the tutorial system that a navigation happened.
            ftueManagerService.SendTriggerForFtue(FtueSequenceData.TriggerNames.AnyNavigationEvent);
        }

        /// <summary>
        /// Hides the popup, re-sends the tutorial's last trigger and plays the dismiss sound.
        /// </summary>
        public void OnCancelButton()
        {
            gameObject.SetActive(false);
            ftueManagerService.SendLastTriggerForFtueAgain();

            AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Dismiss);
        }

        public void OnPlayerNameButton()
        {
            // Opens a text input whose length is capped by the player rules. On any other player's
            // profile the tap does nothing.
            if (currentPlayerInfo.id.Equals(playerService.GetPlayerID())) // You may only change YOUR name, not other player's name
            {
                PanelTextInputParams param = new PanelTextInputParams();
                param.titleText = LocalizationManager.GetInstance().GetString("kLang_PlayerDetails.EnterName");
                param.confirmButtonCallback = OnNewNameEntered;
                param.maxLength = playerRulesService.GetMaxNameLength();

                showPopupTextInputSignal.Dispatch(param);
                AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Click);
            }
        }

        /// <summary>
        /// Hands the entered name to the name-change signal, which runs ChangePlayerNameCommand.
        /// That command makes the server call and reports back through the two callbacks below.
        /// </summary>
        public void OnNewNameEntered(string name)
        {
            ChangePlayerNameParams param = new ChangePlayerNameParams();
            param.newName = name;
            param.successCallback = OnChangeNameSuccess;
            param.errorCallback = OnChangeNameError;

            changePlayerNameSignal.Dispatch(param);
        }

        /// <summary>
        /// The name argument is not used. The label reads the name back from the player service,
        /// which the command updates before it calls this.
        /// </summary>
        public void OnChangeNameSuccess(string ignored)
        {
            Panel1ChoiceInfo panelInfo = new Panel1ChoiceInfo();
            panelInfo.confirmButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Ok");
            panelInfo.titleText = LocalizationManager.GetInstance().GetString("kLang_PlayerDetails.ChangeNameSuccessTitle");
            panelInfo.descriptionText = LocalizationManager.GetInstance().GetString("kLang_PlayerDetails.ChangeNameSuccessBody");
            showPopup1Signal.Dispatch(panelInfo);

            nameLabel.text = playerService.GetPlayerName();
        }

        public void OnChangeNameError()
        {
            Panel1ChoiceInfo panelInfo = new Panel1ChoiceInfo();
            panelInfo.confirmButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Ok");
            panelInfo.titleText = LocalizationManager.GetInstance().GetString("kLang_Error.Error");
            panelInfo.descriptionText = LocalizationManager.GetInstance().GetString("kLang_PlayerDetails.ChangeNameFailureBody");
            showPopup1Signal.Dispatch(panelInfo);
        }

        public void OnAchievementsButton()
        {
            AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Click);
            nativePlatformAuthService.util.ShowNativeAchievementsUI();
        }

        /// <summary>
        /// The invite is confirmed through the second option of a two-choice popup, and the
        /// invitee's name is inserted into the localized body text.
        /// </summary>
        public void OnInviteButton()
        {
            Panel2ChoiceInfo panelInfo = new Panel2ChoiceInfo();
            panelInfo.titleText = LocalizationManager.GetInstance().GetString("kLang_Guild.SendInviteTitle");
            panelInfo.descriptionText = LocalizationManager.GetInstance().GetString("kLang_Guild.SendInviteBody", currentPlayerInfo.name);
            panelInfo.option2ButtonCallback = () =>
            {
                OnInviteConfirm();
            };
            panelInfo.option2ButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Confirm");
            showPopup2Signal.Dispatch(panelInfo);
        }

        /// <summary>
        /// Shows the sync popup and dispatches the invite signal for currentPlayerInfo.
        /// OnInviteSuccess hides the sync popup again.
        /// </summary>
        public void OnInviteConfirm()
        {
            showServerSyncPopupSignal.Dispatch(true);
            InvitePlayerToGuildParams param = new InvitePlayerToGuildParams();
            param.playerInfo = currentPlayerInfo;
            param.successCallback = () =>
            {
                OnInviteSuccess();
            };
            param.errorCallback = (bool guildStateChanged) => 
            {
                
            };

            invitePlayerToGuildSignal.Dispatch(param);
        }

        public void OnInviteSuccess()
        {
            // Closes the sync popup opened by OnInviteConfirm before the confirmation popup
            // appears.
            showServerSyncPopupSignal.Dispatch(false);
            Panel1ChoiceInfo panelInfo = new Panel1ChoiceInfo();
            panelInfo.confirmButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Ok");
            panelInfo.titleText = LocalizationManager.GetInstance().GetString("kLang_Guild.InviteSentTitle");
            panelInfo.descriptionText = LocalizationManager.GetInstance().GetString("kLang_Guild.InviteSentBody");
            showPopup1Signal.Dispatch(panelInfo);
        }
    }
}
