using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle.server.Requests {
	/// <summary>
	/// A client request for the server to increase the level of an existing skill on a character card.
	/// </summary>
	public class LevelSkillRequest {
		/// <summary>
		/// Both IDs must match an existing card and skill, since this only raises a level.
		/// </summary>
		public string cardDefID { get; set; } //the card def id match for the card we're applying the effect to
		public string skillID { get; set; } //the specific skill by getHashString
	}
}
