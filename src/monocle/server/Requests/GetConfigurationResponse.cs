/*
 * Carries the configuration version and the asset bundle version and path for each of Android,
 * iOS, Windows and OS X. It also carries the localization path and version, and the game
 * definition downloads with their shared version.
 */
using System.Collections.Generic;

using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle.server.Requests {
	public class GetConfigurationResponse : BaseResponse {
		public string version { get; set; }

		public string androidAssetBundleVersion { get; set; }
		public string iOSAssetBundleVersion { get; set; }
		public string windowsAssetBundleVersion { get; set; }
		public string osxAssetBundleVersion { get; set; }

		public string androidAssetBundlePath { get; set; }
		public string iOSAssetBundlePath { get; set; }
		public string windowsAssetBundlePath { get; set; }
		public string osxAssetBundlePath { get; set; }

		public string localizationPath { get; set; }
		public string localizationVersion { get; set; }

		public List<GameDefsInfo> gameDefs { get; set; }
		public string gameDefsVersion { get; set; }
	}
}
