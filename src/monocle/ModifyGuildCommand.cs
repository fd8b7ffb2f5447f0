/*
 * Updates the current guild's name, motto and access type on the server, following the same steps
 * as guild creation but with no inventory change. The sync indicator is shown for the request and
 * hidden first on either outcome. Success stores the returned guild, fires the model-updated
 * signal and then runs the caller's callback, so views refreshed by that signal already see the
 * new values. Failure maps validation codes to localized text in a one-button error popup and runs
 * no callback.
 */
using System;
using jalvabex.prirovex.monocle.server;
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.sharedcomponents.popupmanager;
using strange.extensions.command.impl;
using strange.extensions.signal.impl;

namespace jalvabex.prirovex.monocle
{
    /// <summary>
    /// Holds the new values for all three settings, which are sent together in one request. The
    /// callback must be non-null because the success path calls it directly.
    /// </summary>
    public class ModifyGuildParams
    {
        public String guildName;
        public String guildMotto;
        public GuildAccessType guildAccessType;
        public Action callback;
    }

    public class ModifyGuildSignal<T> : Signal<T>
    {
    }

    public class ModifyGuildCommand : Command
    {
        [Inject]
        public ModifyGuildParams modifyGuildParams { get; set; }
        [Inject]
        public IServerService serverService { get; set; }
        [Inject]
        public ShowServerSyncPopupSignal<bool> showServerSyncPopupSignal { get; set; }
        [Inject]
        public PlayerService playerService { get; set; }
        [Inject]
        public ShowPopup1ChoiceSignal<Panel1ChoiceInfo> showPopup1Signal { get; set; }
        [Inject]
        public PlayerModelUpdatedSignal playerModelUpdatedSignal { get; set; }

        public override void Execute()
        {
            // Shown before the request and hidden as the first step of both response paths, before
            // any state change, popup or callback.
            showServerSyncPopupSignal.Dispatch(true);
            serverService.GetServerManager()
                .UpdateGuild(modifyGuildParams.guildName, modifyGuildParams.guildMotto, modifyGuildParams.guildAccessType,
                             delegate(UpdateGuildResponse response)
                                 {
                                     showServerSyncPopupSignal.Dispatch(false);
                                     // Stores the server's guild rather than the requested values,
                                     // so the cache holds what the server accepted.
                                     playerService.UpdateGuildInfo(response.guild);
                                     playerModelUpdatedSignal.Dispatch();
                                     modifyGuildParams.callback();
                                 },
                             delegate(String httpError, ErrorResponse errorResponse)
                                 {
                                     showServerSyncPopupSignal.Dispatch(false);
                                     var popupInfo = new Panel1ChoiceInfo();
                                     popupInfo.confirmButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Ok");
                                     popupInfo.titleText = LocalizationManager.GetInstance().GetString("kLang_Error.Error");
                                     // The three codes match those of guild creation. For example,
                                     // GUILD_NAME_TAKEN shows the localized name-taken text, and
                                     // any other code shows errorResponse.message.
                                     switch (errorResponse.err)
                                     {
                                         case "INVALID_NAME":
                                             popupInfo.descriptionText =
                                                 LocalizationManager.GetInstance().GetString("kLang_Guild.GuildNameInvalid");
                                             break;
                                         case "GUILD_NAME_TAKEN":
                                             popupInfo.descriptionText =
                                                 LocalizationManager.GetInstance().GetString("kLang_Guild.GuildNameTaken");
                                             break;
                                         case "INVALID_MOTTO":
                                             popupInfo.descriptionText =
                                                 LocalizationManager.GetInstance().GetString("kLang_Guild.GuildMottoInvalid");
                                             break;
                                         default:
                                             popupInfo.descriptionText = errorResponse.message;
                                             break;
                                     }
                                     showPopup1Signal.Dispatch(popupInfo);
                                 });
        }
    }
}
