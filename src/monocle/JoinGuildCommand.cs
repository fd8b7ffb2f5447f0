/*
 * Joins a guild by ID on the server. Before the request, the cached chat messages are cleared and
 * the sync indicator is shown. Success then installs the returned guild, notifies listeners and
 * runs successCallback. Failure shows an error popup, and confirming it runs the optional
 * failureCallback.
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
	/// successCallback must be set. failureCallback may be null, since it is checked before use.
	/// </summary>
	public class JoinGuildParams
	{
		public String guildID;
		public Action successCallback;
		public Action failureCallback;
	}

	public class JoinGuildSignal<C> : Signal<C>
	{
	}

	public class JoinGuildCommand : Command
	{
		[Inject] public JoinGuildParams joinGuildParams { get; set; }
		[Inject] public IServerService serverService { get; set; }
		[Inject] public ShowServerSyncPopupSignal<bool> showServerSyncPopupSignal { get; set; }
		[Inject] public PlayerService playerService { get; set; }
		[Inject] public PlayerModelUpdatedSignal playerModelUpdatedSignal { get; set; }
		[Inject] public ShowPopup1ChoiceSignal<Panel1ChoiceInfo> showPopup1Signal { get; set; }

		public override void Execute()
		{
			showServerSyncPopupSignal.Dispatch(true);
			// Cleared before the server call, so the old messages are gone even if the join fails.
			playerService.ClearLastChatMessages();
			serverService.GetServerManager()
				.JoinGuild(joinGuildParams.guildID,
				delegate(UpdateGuildResponse response)
				{
                    showServerSyncPopupSignal.Dispatch(false);
					playerService.UpdateGuildInfo(response.guild);
					playerModelUpdatedSignal.Dispatch();
					joinGuildParams.successCallback();
				},
				delegate(string httpError, ErrorResponse errorResponse)
				{
                    showServerSyncPopupSignal.Dispatch(false);
					var popupInfo = new Panel1ChoiceInfo();
					popupInfo.confirmButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Ok");
					popupInfo.titleText = LocalizationManager.GetInstance().GetString("kLang_Error.Error");

					// Full and disbanded guilds get localized text. Any other code shows the
					// server's message unchanged.
					switch (errorResponse.err)
					{
					case "GUILD_FULL":
						popupInfo.descriptionText = LocalizationManager.GetInstance().GetString("kLang_Guild.GuildIsFull");
						break;
					case "GUILD_DISBANDED":
						popupInfo.descriptionText = LocalizationManager.GetInstance().GetString("kLang_Guild.GuildDisbanded");
						break;
					default:
						popupInfo.descriptionText = errorResponse.message;
						break;
					}

					// Deferred to popup confirmation, so the caller resumes only after the player
					// has seen the error.
					popupInfo.callback = delegate()
					{
						if(joinGuildParams.failureCallback != null) joinGuildParams.failureCallback();
					};
					showPopup1Signal.Dispatch(popupInfo);
				});
		}
	}
}
