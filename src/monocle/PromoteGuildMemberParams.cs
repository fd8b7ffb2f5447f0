/*
 * Input for a guild member promotion: the target player's ID, a success callback and a separate
 * failure callback.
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
    public class PromoteGuildMemberParams
    {
        public String playerID;
        public Action callback;
        public Action failureCallback;
    }
}
