/*
 * Discards every inbox item whose first action attachment is a guild invite, then clears those
 * items locally. Execute collects the matches, retains the command and sends one discard request
 * per item. Each reply, success or error, decrements a shared counter, and the reply that brings
 * it to zero calls FinishCommand. FinishCommand removes every collected item from the local inbox,
 * signals the update, hides the sync popup, runs the optional callback and releases the command.
 */
using System.Collections.Generic;
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.sharedcomponents.popupmanager;
using strange.extensions.command.impl;
using UnityEngine;

namespace jalvabex.prirovex.monocle
{
	public class DiscardAllGuildInvitesCommand : Command
	{
		[Inject]
		public PlayerService playerService { get; set; }
		
		[Inject]
		public DiscardAllGuildInvitesParams parameters { get; set; }

		[Inject]
		public InboxService inboxService { get; set; }

		[Inject] 
		public ShowServerSyncPopupSignal<bool> showServerSyncPopupSignal { get; set; }
		
		[Inject]
		public IServerService serverService { get; set; }
		
		[Inject]
		public InboxUpdatedSignal inboxUpdatedSignal { get; set; }

		/// <summary>
		/// Filled once in Execute and read again by FinishCommand to remove the same items locally.
		/// </summary>
		private  List<InboxItemInfo> guildInvitesList = new List<InboxItemInfo>();
		/// <summary>
		/// Count of requests still waiting for a reply. For example, 3 invites start it at 3, and
		/// the third reply takes it to 0 and finishes.
		/// </summary>
		private int numItemsRemaining;

		public override void Execute()
		{
			if(inboxService.GetInboxItems().Count > 0) {
				// Retain keeps the command alive until the asynchronous replies arrive; Release in
				// FinishCommand ends it.
				Retain();

				showServerSyncPopupSignal.Dispatch(true);
				
				foreach(InboxItemInfo item in inboxService.GetInboxItems()) {
					if(item.actionAttachments != null && item.actionAttachments.Count > 0) {
						// Only the first attachment decides whether an item counts as a guild
						// invite.
						InboxActionAttachmentInfo action = item.actionAttachments[0];
						if (action.actionType == InboxActionAttachmentType.GUILD_INVITE) {
							guildInvitesList.Add(item);
						}
					}
				}
				
				numItemsRemaining = guildInvitesList.Count;
				
				if(numItemsRemaining > 0) {
					foreach (InboxItemInfo item in guildInvitesList) {
						serverService.GetServerManager().DiscardInboxItem(item.itemID,
							(DiscardInboxItemResponse obj) => {
								RemoveItemAndCheckForFinish();
							},
							(string httpError, ErrorResponse errorResponse) => {
								// Errors count as finished too, so a failed request still lets the
								// counter reach zero.
								RemoveItemAndCheckForFinish();
							});
					}
				} else {
					FinishCommand();
				}
			} else {
				FinishCommand();
			}
		}

		private void RemoveItemAndCheckForFinish()
		{
			numItemsRemaining--;
			
			if(numItemsRemaining == 0) {
				FinishCommand();
			}
		}

		public void FinishCommand()
		{
			foreach (InboxItemInfo item in guildInvitesList) {
				inboxService.RemoveMessage(item.itemID);
			}
			
			inboxUpdatedSignal.Dispatch();
			
			showServerSyncPopupSignal.Dispatch(false);
			
			if(parameters.callback != null) {
				parameters.callback();
			}

			Release();
		}
		
	}
}
