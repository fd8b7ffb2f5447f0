/*
 * Holds one action attachment of an inbox item, a type plus string parameters, and teaches LitJson
 * to read the type from a string.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;

namespace jalvabex.prirovex.monocle.server.Requests {
	public class InboxActionAttachmentInfo {
		public InboxActionAttachmentType actionType { get; set; }
		public Dictionary<string, string> actionParams { get; set; }
		static InboxActionAttachmentInfo() {
			// The static constructor registers this importer once, before the class is first used;
			// a string that fails to parse becomes UNKNOWN with a warning instead of throwing.
			JsonMapper.RegisterImporter<string,InboxActionAttachmentType>( input => {
				try {
					return (InboxActionAttachmentType)System.Enum.Parse(typeof(InboxActionAttachmentType), input);
				} catch {
					Debug.LogWarningFormat("Unrecognized action attachment type {0}", input);
					return InboxActionAttachmentType.UNKNOWN;
				}
			});	
		}

		/// <summary>
		/// Starts with an empty parameter map, so the map is non-null unless deserialization
		/// assigns another.
		/// </summary>
		public InboxActionAttachmentInfo() {
			actionParams = new Dictionary<string, string>();
		}
	}
}
