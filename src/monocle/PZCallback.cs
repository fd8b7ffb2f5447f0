/*
 * Init callback that logs an init-complete loading event when it is constructed and sets the
 * telemetry usage flag from the init result.
 */
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle
{
	public class PZCallback : PZInitCallback
	{
		TelemetryService ts;
		public PZCallback(TelemetryService ts)
		{
			this.ts = ts;
			ts.LogLoadingEventEnd("PacketZoomInitEvent", "PacketZoom Init Complete");
		}
		public override void onInitResult(int result, bool pzActivated)
		{
			ts.usingPacketZoom = true;
			// Only result 107 clears the flag; any other result leaves it set.
			if (result == 107)
			{
				ts.usingPacketZoom = false;
			}
		}
	}
}
