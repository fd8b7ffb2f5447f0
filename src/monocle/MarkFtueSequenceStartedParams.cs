/*
 * Parameter bundle carrying only a callback Action for its command.
 */
using UnityEngine;

using System;

namespace jalvabex.prirovex.monocle
{
    public class MarkFtueSequenceStartedParams
    {
        public Action callback;
    }
}
