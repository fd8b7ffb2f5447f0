/*
 * Input for the claim command: the inbox item, plus success and failure callbacks that may each be
 * null.
 */
using System;
using jalvabex.prirovex.monocle.server.Requests;

namespace jalvabex.prirovex.monocle
{
    public class ClaimInboxItemParams
    {
        public InboxItemInfo inboxItemInfo;
        public Action successCallback;
        public Action<string> failureCallback;
    }
}
