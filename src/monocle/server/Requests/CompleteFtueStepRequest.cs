using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.sharedcomponents.protocol;

namespace jalvabex.prirovex.monocle.server.Requests {
    /// <summary>
    /// Identifies a tutorial step by phase and step name.
    /// </summary>
    public class CompleteFtueStepRequest {
        public string phaseName { get; set; }
        public string stepName { get; set; }
    }
}
