/*
 * Discards one injected inbox item on the server while the sync popup is shown. On success the
 * message is removed from the local inbox and the inbox update signal fires. On an HTTP or server
 * error only the popup is hidden, so the item stays in the local inbox.
 */
using jalvabex.prirovex.monocle.server;
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.sharedcomponents.popupmanager;
using strange.extensions.command.impl;
using UnityEngine;

namespace jalvabex.prirovex.monocle
{
    public class DiscardInboxItemCommand : Command
    {
        [Inject]
        public PlayerService playerService { get; set; }

        [Inject]
        public InboxItemInfo inboxItemInfo { get; set; }

        [Inject]
        public ShowServerSyncPopupSignal<bool> showServerSyncPopupSignal { get; set; }

		[Inject]
		public IServerService serverService { get; set; }

		[Inject]
		public InboxService inboxService { get; set; }

		[Inject]
		public InboxUpdatedSignal inboxUpdatedSignal { get; set; }

		public override void Execute()
		{
			showServerSyncPopupSignal.Dispatch(true);

			serverService.GetServerManager().DiscardInboxItem(inboxItemInfo.itemID,
				(DiscardInboxItemResponse item) => {
					// Local removal waits for the server reply, so the inbox drops only items the
					// server accepted.
					inboxService.RemoveMessage(inboxItemInfo.itemID);
					inboxUpdatedSignal.Dispatch();
					showServerSyncPopupSignal.Dispatch(false);
			},
				(string httpError, ErrorResponse errorResponse) => {
				showServerSyncPopupSignal.Dispatch(false);
			});
		}
    }
}
