using System;


using LitJson;

using UnityEngine;

namespace jalvabex.prirovex.monocle.server.Requests {
	/// <summary>
	/// Registering the importer in the static constructor means it is only in place once this type
	/// has been touched.
	/// </summary>
	public class AuthResponse : BaseResponse {
		static AuthResponse() {
			// An unknown provider name maps to ANONYMOUS with a warning instead of failing the
			// whole response.
			JsonMapper.RegisterImporter(delegate(string input) {
					try {
						return (ExternalIdProvier) Enum.Parse(typeof (ExternalIdProvier), input);
					}
					catch {
						Debug.LogWarningFormat("Unrecognized ExternalIdProvier type {0}", input);
						return ExternalIdProvier.ANONYMOUS;
					}
				}
			);
		}

		public string sessionID { get; set; }
		public string playerID { get; set; }

		/// <summary>
		/// Names are matched case-sensitively by Enum.Parse, so the server's spelling must match
		/// exactly.
		/// </summary>
		public enum ExternalIdProvier {
			ANONYMOUS,
			APNS_SANDBOX,
			APNS_PROD,
			FACEBOOK,
			GCM,
			GAME_CENTER, //Android has no game center implementation.  This type will cause the API to respond with HTTP status 402 (BadRequestException)
			GOOGLE_PLAY //iOS has no google play implementation.  This type will cause the API to respond with HTTP status 402 (BadRequestException)
		}
	}
}
