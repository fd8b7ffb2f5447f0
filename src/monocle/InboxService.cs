/*
 * Keeps a local copy of the player's inbox items fetched from the server and answers count and
 * lookup queries on it. GetInboxItems with a callback fetches the items and replaces the list.
 * Until a fetch succeeds, the list is null, the count is 0 and the read-only getter returns null.
 */
using UnityEngine;
using jalvabex.prirovex.monocle.server;
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.sharedcomponents.core;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace jalvabex.prirovex.monocle
{
public class InboxService
{
    public InboxService()
    {
    }

    [Inject]
    public IServerService serverService { get; set; }

    private List<InboxItemInfo> inboxItems { get; set; }

    public void GetInboxItems(Action successCallback)
    {
        serverService.GetServerManager().GetInboxItems((GetInboxItemsResponse response) =>
            {
                UpdateInboxItems (response);
                if (successCallback != null)
                    successCallback();
            }, GetInboxItemsFail);
    }

    public void UpdateInboxItems(GetInboxItemsResponse response)
    {
        inboxItems =  new List<InboxItemInfo>(response.inboxItems);
    }

    public int GetNumValidInboxItems()
    {
        int retHold = 0;

        if (this.inboxItems != null)
        {
            foreach (InboxItemInfo i in this.inboxItems)
            {
                // An item counts when it has no expiry date or expires later than the current UTC
                // time.
                if (i.dateExpires != null)
                {
                    if (i.dateExpires.Value > DateTime.UtcNow)
                    {
                        retHold++;
                    }
                }
                else
                {
                    retHold++;
                }
            }
        }

        return retHold;
    }

    public ReadOnlyCollection<InboxItemInfo> GetInboxItems()
    {
        if (this.inboxItems != null)
            return this.inboxItems.AsReadOnly();

        return null;
    }

    public void RemoveMessage(string id)
    {
        InboxItemInfo itemDelete = null;

        // Changes only the local list and needs it to be loaded. If several items share the id,
        // only the last match is removed.
        foreach (InboxItemInfo i in this.inboxItems)
        {
            if (i.itemID.Equals(id))
            {
                itemDelete = i;
            }
        }

        if (itemDelete != null)
        {
            this.inboxItems.Remove(itemDelete);
        }
    }

    public void GetInboxItemsFail(string httpError, ErrorResponse errResp)
    {
        Debug.LogErrorFormat("Http Error: {0}, ErrResp: {1}", httpError, (errResp == null ? "<none>" : errResp.err));
    }

}
}
