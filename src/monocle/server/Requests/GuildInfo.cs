/*
 * Holds a guild's ID, cleaned name and motto, access type, owner, admins, members, and pending
 * invitations and requests. The static constructor registers a LitJson importer that maps
 * unrecognized access type strings to INVITE_ONLY and logs a warning.
 */
using System;
using System.Collections.Generic;

using jalvabex.prirovex.sharedcomponents.core;

using LitJson;

using UnityEngine;

namespace jalvabex.prirovex.monocle.server.Requests {
	public class GuildInfo {
		static GuildInfo() {
			JsonMapper.RegisterImporter(delegate(string input) {
					try {
						return (GuildAccessType) Enum.Parse(typeof (GuildAccessType), input);
					}
					catch {
						Debug.LogWarningFormat("Unrecognized guild access type {0}", input);
						return GuildAccessType.INVITE_ONLY;
					}
				}
			);
		}

		/// <summary>
		/// These backing fields store the result of LocalizationManager.Clean, so the getters
		/// return the cleaned text rather than the raw assigned value.
		/// </summary>
		private string cleanName;
		private string cleanMotto;

		public string id { get; set; }

		public string name {
			get { return cleanName; }
			set { cleanName = LocalizationManager.Clean(value); }
		}

		public string motto {
			get { return cleanMotto; }
			set { cleanMotto = LocalizationManager.Clean(value); }
		} //nullable

		public GuildAccessType accessType { get; set; }

		public PlayerInfo owner { get; set; }
		public List<PlayerInfo> admins { get; set; } //nullable
		public List<PlayerInfo> members { get; set; } //nullable, but should almost always have 1 member
		public int memberCount { get; set; }

		public List<GuildInviteInfo> invitations { get; set; } //nullable
		public List<GuildInviteInfo> requests { get; set; } //nullable

		/// <summary>
		/// Counts the owner as an admin: null admins gives 1, and a list of three admins gives 4.
		/// </summary>
		public int GetAdminCount() {
			return
				(admins == null ? 0 : admins.Count)
				+ 1; //plus the owner.
		}
	}

	public class GuildInviteInfo {
		public PlayerInfo invitee { get; set; }
		public DateTime? dateInvited { get; set; }
	}
}
