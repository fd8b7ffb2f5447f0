/*
 * Returns PvP activity log entries. Each entry has a timestamp, an entry type, the acting and
 * affected players, and an optional quantity. The static constructor registers a LitJson importer
 * that turns unrecognized type strings into UNKNOWN with a warning instead of throwing.
 */
using System;
using System.Collections.Generic;

using jalvabex.prirovex.sharedcomponents.core;

using LitJson;

using UnityEngine;
using UnityEngine.UI;

namespace jalvabex.prirovex.monocle.server.Requests {
	public class GetPvpActivityLogResponse : BaseResponse {
		static GetPvpActivityLogResponse() {
			JsonMapper.RegisterImporter(
				delegate(string input) {
					try {
						return (PvpActivityLogEntryType) Enum.Parse(typeof (PvpActivityLogEntryType), input);
					}
					catch {
						Debug.LogWarningFormat("Unrecognized PvpActivityLogEntryType {0}", input);
						return PvpActivityLogEntryType.UNKNOWN;
					}
				}
			);
		}

		public List<PvpActivityLogEntryInfo> entries { get; set; }
	}

	public class PvpActivityLogEntryInfo {
		public DateTime timestamp { get; set; }
		/// <summary>
		/// Parsed by the importer registered in GetPvpActivityLogResponse's static constructor,
		/// which runs only once that class is first used.
		/// </summary>
		public PvpActivityLogEntryType type { get; set; }

		public PlayerInfo actorPlayer { get; set; }
		public PlayerInfo subjectPlayer { get; set; }

		public int? actorQuantity { get; set; }
	}
}
