/*
 * Names a Ftue phase to initialize and the variant to use.
 */
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle.server.Requests {
    public class InitializeFtuePhaseRequest {
        public string phaseName { get; set; }
        public string variant { get; set; }
    }
}
