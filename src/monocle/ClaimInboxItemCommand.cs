/*
 * Claims one inbox item on the server and updates local state from the reply. Execute shows the
 * sync popup and sends the claim for commandParams.inboxItemInfo.itemID; both reply handlers hide
 * the popup again. On a response, the player model is filled from it and the item is dropped from
 * the local inbox. Listeners of both update signals are told before the caller's success or
 * failure callback runs.
 */
using strange.extensions;
using strange.extensions.command.api;
using strange.extensions.command.impl;

using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.monocle.server;
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.sharedcomponents.popupmanager;

namespace jalvabex.prirovex.monocle
{
	public class ClaimInboxItemCommand : Command
	{
		[Inject]
        public ClaimInboxItemParams commandParams { get; set; }

		[Inject]
		public ShowServerSyncPopupSignal<bool> showServerSyncPopupSignal { get; set;}

		[Inject]
		public IServerService serverService { get; set; }

		[Inject]
		public PlayerService playerService { get; set; }
		
		[Inject]
		public InboxUpdatedSignal inboxUpdatedSignal { get; set; }
		
		[Inject]
		public PlayerModelUpdatedSignal playerModelUpdatedSignal { get; set; }

		[Inject]
		public InboxService inboxService { get; set; }

		public override void Execute()
		{
			UnityEngine.Debug.Log("ClaimInboxItemCommand:" + commandParams.inboxItemInfo.itemID);

			showServerSyncPopupSignal.Dispatch(true);

			serverService.GetServerManager().ClaimInboxItem(commandParams.inboxItemInfo.itemID,
					(ClaimInboxItemsResponse resp) => 
					{
						// Model and inbox are updated even when errorsProcessingActions is not
						// empty. Only the first processing error is passed to the failure
						// callback; success runs only when the list is empty.
						showServerSyncPopupSignal.Dispatch(false);
						playerService.PopulateFromClaimInboxItemsResponse(resp);
						playerModelUpdatedSignal.Dispatch();
						inboxService.RemoveMessage(commandParams.inboxItemInfo.itemID);
						inboxUpdatedSignal.Dispatch();
						
						if(resp.errorsProcessingActions.Count > 0) {
							string respErrMsg = resp.errorsProcessingActions[0];
							if(commandParams.failureCallback != null) {
								commandParams.failureCallback(respErrMsg);
							}
						} else {
							if(commandParams.successCallback != null) {
								commandParams.successCallback();
							}
						}
						
					},
					(string httpError, ErrorResponse errResp) => 
					{
						showServerSyncPopupSignal.Dispatch(false);
						UnityEngine.Debug.LogError(string.Format("Http Error: {0}, ErrResp: {1}", httpError, (errResp == null ? "<none>" : errResp.err)));

						if(commandParams.failureCallback != null) {
							// The server's err text is used when an ErrorResponse exists,
							// otherwise the raw HTTP error string.
							commandParams.failureCallback(errResp == null ? httpError : errResp.err);
						}
					}
				);
			}
		}	
}
