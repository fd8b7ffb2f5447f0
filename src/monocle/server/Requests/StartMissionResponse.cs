using System.Collections.Generic;

namespace jalvabex.prirovex.monocle.server.Requests {
	/// <summary>
	/// Reply starting a mission with the combat seed and the resulting inventory (spent energy).
	/// </summary>
	public class StartMissionResponse : BaseResponse {
		public long seed { get; set; }
		public List<InventoryInfo> resultInventory { get; set; }
	}
}
