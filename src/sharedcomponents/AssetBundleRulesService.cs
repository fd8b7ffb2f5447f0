/*
 * Parses asset bundle rules JSON into a model and returns that model along with the version string
 * passed to Read. Each Read replaces both, and before the first Read both getters return null.
 */
namespace jalvabex.prirovex.sharedcomponents {

	using System;

	using UnityEngine;

	public class AssetBundleRulesService {

		protected String version;

		protected AssetBundleRulesModel assetBundleRulesModel { get; set; }

		public AssetBundleRulesService() {
		}

		public void Read(String json, String newVersion) {

			assetBundleRulesModel = LitJson.JsonMapper.ToObject<AssetBundleRulesModel>(json);
			version = newVersion;
		}

		public String GetVersion() {
			return version;
		}

		public AssetBundleRulesModel GetAssetBundleRules() {
			return assetBundleRulesModel;
		}
	}
}
