/*
 * Disbands the player's guild on the server while a sync indicator is shown. Success clears the
 * local guild info by passing null, notifies listeners and runs successCallback. Failure shows an
 * error popup and then runs failureCallback right away, not when the popup is dismissed.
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
	/// Both callbacks must be non-null, since each response path invokes its own directly.
	/// </summary>
	public class DisbandGuildParams
	{
		public String guildID;
		public Action successCallback;
		public Action failureCallback;
	}

	public class DisbandGuildSignal<T> : Signal<T>
	{
	}

	public class DisbandGuildCommand : Command
	{
		[Inject] public PlayerService playerService { get; set; }
		[Inject] public DisbandGuildParams parameters { get; set; }
		[Inject] public IServerService serverService { get; set; }
		[Inject] public ShowServerSyncPopupSignal<bool> showServerSyncPopupSignal { get; set; }
		[Inject] public PlayerModelUpdatedSignal playerModelUpdatedSignal { get; set; }
		[Inject] public ShowPopup1ChoiceSignal<Panel1ChoiceInfo> showPopup1Signal { get; set; }

		public override void Execute()
		{
			showServerSyncPopupSignal.Dispatch(true);
			serverService.GetServerManager()
				.DisbandGuild(delegate()
					{
						showServerSyncPopupSignal.Dispatch(false);
						// Null stands for no guild, so after a disband the player model reads as
						// guildless.
						playerService.UpdateGuildInfo(null);
						playerModelUpdatedSignal.Dispatch();
						parameters.successCallback();
					},
				    delegate(String httpError, ErrorResponse errorResponse)
				    {
						showServerSyncPopupSignal.Dispatch(false);
						var popupInfo = new Panel1ChoiceInfo();
						popupInfo.confirmButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Ok");
						popupInfo.titleText = LocalizationManager.GetInstance().GetString("kLang_Error.Error");

						// A non-empty guild gets localized text. Other codes show the server's
						// message.
						switch (errorResponse.err)
						{
						case "GUILD_NOT_EMPTY":
							popupInfo.descriptionText = LocalizationManager.GetInstance().GetString("kLang_Guild.GuildNotEmpty");
							break;
						default:
							popupInfo.descriptionText = errorResponse.message;
							break;
						}

						showPopup1Signal.Dispatch(popupInfo);
						parameters.failureCallback();
				    });
		}
	}
}
