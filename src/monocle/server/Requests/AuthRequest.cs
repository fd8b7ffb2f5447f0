using System.Collections.Generic;
using System.Linq;

using jalvabex.prirovex.monocle;
using jalvabex.prirovex.monocle.server;
using jalvabex.prirovex.sharedcomponents.core;

using DeltaDNA;

namespace jalvabex.prirovex.monocle.server.Requests {
	/// <summary>
	/// Represents a request to authenticate the player.  This can be an anonymous authentication (with no user ID),
	/// and existing account with a specific user ID, or a first-time authentication that attaches the player
	/// to a different type of authentication.
	/// 
	/// Serialized, the 'type' and 'credentials' would look like:
	/// {
	/// 	"type" : "ANONYMOUS"
	/// }
	/// {
	/// 	"type" : "ANONYMOUS",
	///		"credentials" : {
	///			"expectedUserID" : "000000000001"
	///		}
	/// }
	/// {
	/// 	"type" : "FACEBOOK",
	///		"credentials" : {
	///			"facebookID" : "000000000001",
	///			"accessToken" : "FKJD9GL3JF0..."
	///		}
	/// }
	/// </summary>
	public class AuthRequest {
		/// <summary>
		/// Starts as an empty list, so groups can be added without a null check.
		/// </summary>
		public List<AuthRequestGroup> auths { get; set; }
		public string newPlayerSuggestedName { get; set; }
		public MonocleDdnaDeviceInfo deviceInfo { get; set; }
		public string language { get; set; }

		public AuthRequest() {
			auths = new List<AuthRequestGroup>();
		}

		/// <summary>
		/// One login method; credentials travel as a JSON string rather than a nested object.
		/// </summary>
		public class AuthRequestGroup {
			public string authType { get; set; } //from AuthRequest.AuthType
			/// <summary>
			/// Must be serialized separately before sending, since this field is a string.
			/// </summary>
			public string credentials { get; set; } //serialized Dictionary<string,object>
			public string expectedUserID { get; set; }
		}

		/// <summary>
		/// The names are sent as text in authType, so renaming a member changes the wire value.
		/// </summary>
		public enum AuthType {
			ANONYMOUS,
			FACEBOOK,
			GAME_CENTER,
			GOOGLE_PLAY
		}
	}
}
