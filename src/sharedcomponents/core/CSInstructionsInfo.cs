/*
 * Carries one customer-service request: the HelpShiftService command to run and the player it is
 * for. The constructor does not set parameters, so it stays null until assigned.
 */
using System.Collections.Generic;

using strange.extensions.signal.impl;

using UnityEngine;
using jalvabex.prirovex.monocle;

namespace jalvabex.prirovex.sharedcomponents.core {
    public class CSInstructionsInfo {
        public CSInstructionsInfo (HelpShiftService.COMMANDS cmd, DefaultPlayerModel player) {
            
            command = cmd;
            this.player = player;
        }

        public HelpShiftService.COMMANDS command { get; set; }
        public DefaultPlayerModel player { get; set; }
        public List<string> parameters { get; set; }
    }
}
