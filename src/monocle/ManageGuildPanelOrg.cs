/*
 * Edits the player's guild name, motto and access type inside the manage-guild popup. Show fills
 * the inputs and the three access toggles from the current guild info and caps input lengths from
 * the guild rules. The accept button validates the lengths, then dispatches a modify request whose
 * callback closes the popup. The parent popup view stored by Show supplies every service and
 * signal used here, so Show must run first.
 */
using System.Collections.Generic;
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.sharedcomponents.popupmanager;
using UnityEngine;
using UnityEngine.UI;

namespace jalvabex.prirovex.monocle
{
    public class ManageGuildPanelOrg : MonoBehaviour
    {
        [SerializeField]
        private TMPro.TMP_InputField guildNameInput;

        [SerializeField]
        private TMPro.TMP_InputField guildMottoInput;

        [SerializeField]
        private Toggle openToggle;

        [SerializeField]
        private Toggle requestToggle;

        [SerializeField]
        private Toggle inviteToggle;

        private ManageGuildPopupView parentManageGuildPopupView;

        public void Show(ManageGuildPopupView parentView)
        {
            parentManageGuildPopupView = parentView;
            gameObject.SetActive(true);

            // These defaults stay in place when there is no guild info, leaving the open choice
            // selected.
            openToggle.isOn = true;
            requestToggle.isOn = false;
            inviteToggle.isOn = false;

            GuildInfo guildInfo = parentManageGuildPopupView.playerService.GetPlayerGuildInfo();
            if (guildInfo != null)
            {
                guildNameInput.text = guildInfo.name;
                // A null motto is shown as an empty field.
                if (guildInfo.motto == null)
                {
                    guildMottoInput.text = string.Empty;
                }
                else
                {
                    guildMottoInput.text = guildInfo.motto;
                }

                // Each toggle is set by whether it matches the guild's access type, so an access
                // type outside these three leaves all toggles off.
                openToggle.isOn = guildInfo.accessType == GuildAccessType.OPEN;
                requestToggle.isOn = guildInfo.accessType == GuildAccessType.BY_REQUEST;
                inviteToggle.isOn = guildInfo.accessType == GuildAccessType.INVITE_ONLY;
            }
            else
            {
                Debug.LogError("Invalid GuildInfo");
            }

            // These limits come from the guild rules, and OnAcceptButton checks the same limits
            // again.
            guildNameInput.characterLimit = parentManageGuildPopupView.guildRulesService.GetMaxNameLength();
            guildMottoInput.characterLimit = parentManageGuildPopupView.guildRulesService.GetMaxMottoLength();
        }

        public void OnCancelButton()
        {
            parentManageGuildPopupView.Hide();
        }

        /// <summary>
        /// Checks run in a fixed order: motto too long, then name too long, then name too short.
        /// Only the first failure shows a popup, and any failure stops the request. For example,
        /// with a name range of 3 to 20 and a valid motto, a 2-character name shows only the
        /// minimum-name error.
        /// </summary>
        public void OnAcceptButton()
        {
            bool canModifyGuild = true;
            string guildName = guildNameInput.text;
            string guildMotto = guildMottoInput.text;

            if (guildMotto.Length > parentManageGuildPopupView.guildRulesService.GetMaxMottoLength())
            {
                Panel1ChoiceInfo errorPopupData = new Panel1ChoiceInfo();
                errorPopupData.confirmButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Ok");
                errorPopupData.titleText = LocalizationManager.GetInstance().GetString("kLang_Error.Error");
                errorPopupData.descriptionText = LocalizationManager.GetInstance().GetString("kLang_Guild.MaxMotto", new List<string>{ parentManageGuildPopupView.guildRulesService.GetMaxMottoLength().ToString() });
                parentManageGuildPopupView.showPopup1Signal.Dispatch(errorPopupData);
                canModifyGuild = false;
            }
            else if (guildName.Length > parentManageGuildPopupView.guildRulesService.GetMaxNameLength())
            {
                Panel1ChoiceInfo errorPopupData = new Panel1ChoiceInfo();
                errorPopupData.confirmButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Ok");
                errorPopupData.titleText = LocalizationManager.GetInstance().GetString("kLang_Error.Error");
                errorPopupData.descriptionText = LocalizationManager.GetInstance().GetString("kLang_Guild.MaxName", new List<string>{ parentManageGuildPopupView.guildRulesService.GetMaxNameLength().ToString() });
                parentManageGuildPopupView.showPopup1Signal.Dispatch(errorPopupData);
                canModifyGuild = false;
            }
            else if (guildName.Length < parentManageGuildPopupView.guildRulesService.GetMinNameLength())
            {
                Panel1ChoiceInfo errorPopupData = new Panel1ChoiceInfo();
                errorPopupData.confirmButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Ok");
                errorPopupData.titleText = LocalizationManager.GetInstance().GetString("kLang_Error.Error");
                errorPopupData.descriptionText = LocalizationManager.GetInstance().GetString("kLang_Guild.MinName", new List<string>{ parentManageGuildPopupView.guildRulesService.GetMinNameLength().ToString() });
                parentManageGuildPopupView.showPopup1Signal.Dispatch(errorPopupData);
                canModifyGuild = false;
            }

            if (canModifyGuild)
            {
                ModifyGuildParams modifyParams = new ModifyGuildParams();
                modifyParams.guildName = guildName;
                modifyParams.guildMotto = guildMottoInput.text;
                // If several toggles are on, invite-only wins over by-request, and open is used
                // when neither of those is on.
                if (inviteToggle.isOn)
                {
                    modifyParams.guildAccessType = GuildAccessType.INVITE_ONLY;
                }
                else if (requestToggle.isOn)
                {
                    modifyParams.guildAccessType = GuildAccessType.BY_REQUEST;
                }
                else
                {
                    modifyParams.guildAccessType = GuildAccessType.OPEN;
                }

                // The popup is closed from this callback rather than right after the dispatch.
                modifyParams.callback = OnModifyGuildSuccess;
                parentManageGuildPopupView.modifyGuildSignal.Dispatch(modifyParams);
            }
        }

        public void OnModifyGuildSuccess()
        {
            parentManageGuildPopupView.Hide();
        }
    }
}
