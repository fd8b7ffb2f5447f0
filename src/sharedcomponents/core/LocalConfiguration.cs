using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using jalvabex.prirovex.monocle.server.Requests;

namespace jalvabex.prirovex.sharedcomponents.core
{
	/// <summary>
	/// The client's local configuration, read from StreamingAssets/config.json (config_&lt;env&gt;.json
	/// for the admin tool). Fields left out of the file keep their defaults: empty server address,
	/// switches off, no Adjust, analytics, HockeyApp or ad unit.
	/// </summary>
	public class LocalConfiguration
	{
		/// <summary>
		/// Environment names are read as text; a name that is no ServerEnvironment value becomes
		/// UNKNOWN.
		/// </summary>
		static LocalConfiguration()
		{
			JsonMapper.RegisterImporter<string, ServerEnvironment>(input =>
			{
				try
				{
					return (ServerEnvironment)Enum.Parse(typeof(ServerEnvironment), input);
				}
				catch
				{
					Debug.LogWarningFormat("Unrecognized server environment {0}", input);
					return ServerEnvironment.UNKNOWN;
				}
			});
		}

		public ServerEnvironment environment { get; set; }

		public string gameServerHostname { get; set; }
		public int gameServerPort { get; set; }
		/// <summary>
		/// "http" or "https".
		/// </summary>
		public string gameServerProtocol { get; set; }

		/// <summary>
		/// Port of the chat server on gameServerHostname; 0 leaves chat unconnected.
		/// </summary>
		public int chatServerPort { get; set; }

		public bool enableTOSPanel { get; set; }
		public bool enableDebugPanel { get; set; }
		public bool enableBattleDebugOptions { get; set; }
		public bool enableGemsPurchase { get; set; }
		public bool enableFacebookLogin { get; set; }

		public AdjustConfiguration adjustConfiguration { get; set; }
		public DeltaDNAInfo ddnaInfo { get; set; }

		/// <summary>
		/// Names the entry of hockeyAppIDGroups in use.
		/// </summary>
		public string hockeyAppTarget { get; set; }
		public Dictionary<string, HockeyAppIDGroup> hockeyAppIDGroups { get; set; }

		/// <summary>
		/// Rewarded video ad unit per platform, keyed by RuntimePlatform name (e.g. "Android",
		/// "IPhonePlayer").
		/// </summary>
		public Dictionary<string, string> rewardedVideoAdUnits { get; set; }

		/// <summary>
		/// The HockeyApp ids for hockeyAppTarget, or null when there is no such entry.
		/// </summary>
		public HockeyAppIDGroup GetIDGroup()
		{
			HockeyAppIDGroup group = null;
			if (!string.IsNullOrEmpty(hockeyAppTarget) && hockeyAppIDGroups != null)
			{
				hockeyAppIDGroups.TryGetValue(hockeyAppTarget, out group);
			}
			return group;
		}

		/// <summary>
		/// The rewarded video ad unit for the running platform, or null when it has none.
		/// </summary>
		public string GetRewardedVideoAdUnit()
		{
			string adUnit = null;
			if (rewardedVideoAdUnits != null)
			{
				rewardedVideoAdUnits.TryGetValue(Application.platform.ToString(), out adUnit);
			}
			return string.IsNullOrEmpty(adUnit) ? null : adUnit;
		}
	}
}
