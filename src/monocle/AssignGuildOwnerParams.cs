/*
 * Carries the target player ID plus a success callback and a string-taking failure callback for a
 * guild-owner assignment; every field starts as null.
 */
using System;
using strange.extensions.command.impl;
using jalvabex.prirovex.monocle.server;
using jalvabex.prirovex.monocle.server.Requests;
using strange.extensions.signal.impl;
using UnityEngine;

namespace jalvabex.prirovex.monocle
{
    public class AssignGuildOwnerParams
    {
        public string playerID = null;
        public Action successCallback = null;
        public Action<string> failureCallback = null;
    }
}
