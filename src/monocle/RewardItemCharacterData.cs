/*
 * Data carriers for character rewards. The serializable abstract base holds the battle controller
 * and the asset definition. The card variant adds a CardInfo. The shard variant adds a sprite,
 * inventory info and the shard count needed for the next level. Each constructor fills every field
 * of its variant.
 */
using System;
using UnityEngine;

using jalvabex.prirovex.monocle.assets;
using jalvabex.prirovex.monocle.server.Requests;

namespace jalvabex.prirovex.monocle
{
	[Serializable]
	public abstract class RewardItemCharacterData
	{
		public BattleCharacterController controller;
		public CharacterAssetDefinition assetDefinition;
	}

	public class RewardItemCharacterCardData : RewardItemCharacterData
	{
		public CardInfo cardInfo;

		public RewardItemCharacterCardData(BattleCharacterController controller, CharacterAssetDefinition assetDefinition, CardInfo cardInfo)
		{
			this.controller = controller;
			this.assetDefinition = assetDefinition;

			this.cardInfo = cardInfo;
		}
	}

	public class RewardItemCharacterShardData : RewardItemCharacterData
	{
		public Sprite sprite;
		public InventoryInfo inventoryInfo;
		/// <summary>
		/// The -1 default is always replaced, because the constructor assigns this field.
		/// </summary>
		public int shardTotalToNextLevel = -1;

		public RewardItemCharacterShardData(BattleCharacterController controller, CharacterAssetDefinition assetDefinition, Sprite sprite, InventoryInfo inventoryInfo, int shardTotalToNextLevel)
		{
			this.sprite = sprite;
			this.controller = controller;
			this.assetDefinition = assetDefinition;

			this.inventoryInfo = inventoryInfo;
			this.shardTotalToNextLevel = shardTotalToNextLevel;
		}
	}
}
