using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using jalvabex.prirovex.monoclesandbox;

namespace jalvabex.prirovex.monocle.assets {
	/// <summary>
	/// A character's asset data, loaded from its bundle (CharacterAssetDefinition.asset): the
	/// character prefab and its animation play groups. Generate builds the character under a
	/// parent; assetConstructor reports the build.
	/// </summary>
	public class CharacterAssetDefinition : ScriptableObject, IAssetDefinition {
		public string assetID;
		public BattleCharacterController characterPrefab;
		public List<AnimationPlayGroup> animationPlayGroups = new List<AnimationPlayGroup>();

		private AssetConstructor constructor;

		public AssetConstructor assetConstructor {
			get {
				if (constructor == null) {
					constructor = new AssetConstructor();
				}
				return constructor;
			}
		}

		public ICharacterAsset Generate(Transform parent) {
			assetConstructor.Begin();

			BattleCharacterController controller = Instantiate(characterPrefab, parent);
			controller.name = assetID;
			controller.MarkBuilt(animationPlayGroups);

			assetConstructor.Complete(controller);
			return controller;
		}

		/// <summary>
		/// Every effect prefab the character's animations use, each once.
		/// </summary>
		public List<IndependentEffectOrg> GetCharacterEffectAssets() {
			return animationPlayGroups
				.Where(group => group != null)
				.SelectMany(group => group.animations.Concat(group.criticalAnimations))
				.Where(animation => animation != null)
				.SelectMany(animation => animation.uniqueEffectAssetsUsed)
				.Distinct()
				.ToList();
		}
	}
}
