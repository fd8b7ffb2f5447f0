/*
 * Input for discarding all guild invites: one optional callback, which may be null.
 */
using System;
using jalvabex.prirovex.sharedcomponents.audiomanager;

namespace jalvabex.prirovex.monocle
{
    public class DiscardAllGuildInvitesParams
    {
        public Action callback;
    }
}
