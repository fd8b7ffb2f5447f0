/*
 * Serializable settings for preloading character asset bundles, a cap on loaded character bundles,
 * and lists of bundle names.
 */
using System;
using System.Collections.Generic;

namespace jalvabex.prirovex.sharedcomponents
{
	[Serializable]
	public class AssetBundleRulesModel
	{
		public enum CharacterAssetBundlePreloadMode
		{
			None, // automatic loading based on progression needs
			PreloadAll,
			PreloadSelect,
		}
		/// <summary>
		/// Chooses which of the name lists below drives character bundle preloading.
		/// </summary>
		public CharacterAssetBundlePreloadMode charAssetBundlePreloadMode;
		public int maxCharAssetBundlesLoaded;
		public List<string> baseAssetBundleNames;
		public List<string> selectCharAssetBundleNames;
		public List<string> allCharAssetBundleNames;
	}
}
