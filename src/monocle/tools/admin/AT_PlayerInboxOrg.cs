/*
 * Shows one inbox message as a row. Populate fills the sender, title and id text, sets the
 * attachment indicator and keeps the delete callback. Clicking the row shows the attachments in
 * the shared context detail, with a Delete action.
 */
using System;
using System.Linq;
using jalvabex.prirovex.monocle.server.Requests;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace jalvabex.prirovex.monocle.tools.admin
{
    public class AT_PlayerInboxOrg : MonoBehaviour
    {
		[SerializeField]
        TMP_Text fromText;
        [SerializeField]
		TMP_Text titleText;
        [SerializeField]
        TMP_Text idText;
        [SerializeField]
        Image attachmentIndicator;
        [SerializeField]
        AT_ContextActionDetailOrg contextDetail;

        public InboxItemInfo inboxItem;
		private Action<InboxItemInfo> contextAction;

		public void OnClick()
        {
            string printChain = string.Empty;
            inboxItem.attachments.ForEach(a =>
			{
				// Each attachment is appended as its name and quantity, so two attachments give
				// "[A, 3] [B, 1] " with a trailing space.
				printChain += "[" + a.itemName + ", " + a.itemQuantity + "] "; 
			});
			contextDetail.Populate(printChain, "Delete", () =>
			{
                // The detail is cleared before the callback runs, because the callback can rebuild
                // the whole panel.
                contextDetail.Clear();
				contextAction.Invoke(inboxItem);
			});
        }

        public void Populate(InboxItemInfo item, Action<InboxItemInfo> deleteCallback)
        {
            inboxItem = item;
            gameObject.SetActive(true);
            idText.SetText(item.itemID);
            fromText.SetText(item.senderLocKey);
            titleText.SetText(item.titleTextLocKey);
            // The indicator is shown only when the item has at least one attachment.
            attachmentIndicator.enabled = item.attachments.Any();
            contextAction = deleteCallback;
        }
    }
}
