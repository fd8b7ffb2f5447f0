/*
 * Supplies the new guild's name, motto and access type.
 */
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle.server.Requests {
	public class CreateGuildRequest {
		public string name { get; set; }
		public string motto { get; set; }
		public GuildAccessType accessType { get; set; }
	}
}
