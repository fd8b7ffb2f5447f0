/*
 * Creates a guild on the server from a name, motto and access type, then folds the result into the
 * local player state. The success path updates the cached guild, applies the inventory deltas the
 * server charged for creation, fires the model-updated signal and then runs the caller's callback.
 * Listeners therefore see the new guild and the reduced inventory before the callback. A failure
 * shows a one-button error popup instead.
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
	/// Input for one guild creation. The callback runs only on success and is called directly, so
	/// it must be non-null.
	/// </summary>
	public class CreateGuildParams
	{
		public string guildName;
		public string guildMotto;
		public GuildAccessType guildAccessType;
		public Action callback;
	}

	public class CreateGuildSignal<T> : Signal<T>
	{
	}

	public class CreateGuildCommand : Command
	{
		[Inject] public CreateGuildParams createGuildParams { get; set; }
		[Inject] public IServerService serverService { get; set; }
		[Inject] public ShowServerSyncPopupSignal<bool> showServerSyncPopupSignal { get; set; }
		[Inject] public PlayerService playerService { get; set; }
		[Inject] public ShowPopup1ChoiceSignal<Panel1ChoiceInfo> showPopup1Signal { get; set; }
		[Inject] public PlayerModelUpdatedSignal playerModelUpdatedSignal { get; set; }

		public override void Execute()
		{
			showServerSyncPopupSignal.Dispatch(true);
			serverService.GetServerManager()
				.CreateGuild(createGuildParams.guildName, createGuildParams.guildMotto, createGuildParams.guildAccessType, delegate(CreateGuildResponse response)
				{
					showServerSyncPopupSignal.Dispatch(false);
					playerService.UpdateGuildInfo(response.guild);
					// Applies the creation cost the server deducted, so the local inventory
					// matches the server after paying for the guild.
					playerService.AddInventoryItemsToPlayerInventory(response.creationCostInventoryDeltas);
					playerModelUpdatedSignal.Dispatch();
					createGuildParams.callback();
				},
				delegate(string httpError, ErrorResponse errorResponse)
				{
					showServerSyncPopupSignal.Dispatch(false);
					var popupInfo = new Panel1ChoiceInfo();
					popupInfo.confirmButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Ok");
					popupInfo.titleText = LocalizationManager.GetInstance().GetString("kLang_Error.Error");
					// Maps the three known validation codes to localized text. Any other code
					// falls back to the server's raw message.
					switch (errorResponse.err)
					{
					case "INVALID_NAME":
						popupInfo.descriptionText = LocalizationManager.GetInstance().GetString("kLang_Guild.GuildNameInvalid");
						break;
					case "GUILD_NAME_TAKEN":
						popupInfo.descriptionText = LocalizationManager.GetInstance().GetString("kLang_Guild.GuildNameTaken");
						break;
					case "INVALID_MOTTO":
						popupInfo.descriptionText = LocalizationManager.GetInstance().GetString("kLang_Guild.GuildMottoInvalid");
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
