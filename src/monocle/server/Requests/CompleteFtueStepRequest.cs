/*
 * Identifies a completed Ftue step by its phase name and step name.
 */
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle.server.Requests {
    public class CompleteFtueStepRequest {
        public string phaseName { get; set; }
        public string stepName { get; set; }
    }
}
