/*
 * Describes one game definitions download by type, URL and version. Its static constructor
 * registers a LitJson string importer that maps unrecognized type names to UNKNOWN and logs a
 * warning.
 */
using System;

using jalvabex.prirovex.sharedcomponents.core;

using LitJson;

using UnityEngine;

namespace jalvabex.prirovex.monocle.server.Requests {
	public class GameDefsInfo {
		static GameDefsInfo() {
			JsonMapper.RegisterImporter(delegate(string input) {
					try {
						return (GameDefsType) Enum.Parse(typeof (GameDefsType), input);
					}
					catch {
						Debug.LogWarningFormat("Unrecognized game def type {0}", input);
						return GameDefsType.UNKNOWN;
					}
				}
			);
		}

		public GameDefsType id { get; set; }
		public string url { get; set; }
		public string version { get; set; }
	}
}
