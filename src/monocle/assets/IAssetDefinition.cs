using UnityEngine;

namespace jalvabex.prirovex.monocle.assets {
	/// <summary>
	/// Data that builds an asset under a parent; assetConstructor reports the build.
	/// </summary>
	public interface IAssetDefinition {
		AssetConstructor assetConstructor { get; }
		ICharacterAsset Generate(Transform parent);
	}
}
