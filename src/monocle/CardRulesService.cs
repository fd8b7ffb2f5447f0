/*
 * Holds the card rules model parsed from JSON and answers questions about evolution shard and gold
 * costs, converting XP to level, skill unlock and upgrade requirements, status and item icons,
 * training costs and card borrowing settings. Read must run first, since every getter except
 * GetVersion reads the model without a null check. The injected CardDefinitionService supplies a
 * card's first evolution level when computing its base shard cost. Most lookups map 1-based levels
 * onto 0-based lists. A miss is signalled by -1, null or an empty string, often after an error is
 * logged.
 */
namespace jalvabex.prirovex.monocle {

	using System;
	using jalvabex.prirovex.monocle.server.Requests;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using UnityEngine;
	using LitJson;



	public class CardRulesService {

		protected String version;

		/// <summary>
		/// Filled through the Inject attribute by the injection framework; GetShardCostAtBaseLevel
		/// needs it.
		/// </summary>
		[Inject]
		public CardDefinitionService cardDefinitionService { get; set; }

		protected CardRulesModel cardRulesModel { get; set; }

		public CardRulesService() {
		}


		public void Read(String json, String newVersion) {

			cardRulesModel = JsonMapper.ToObject<CardRulesModel>(json);
			
			version = newVersion;
		}

		public String GetVersion() {
			return version;
		}

		public double GetPctOfDamageRecoverable() {
			return cardRulesModel.pctOfDamageRecoverable;
		}

		public float GetLowHealthMaxPct() {
			return (float)cardRulesModel.specialSkillRules.lowHealthMaxPct;
		}

		public float GetHighHealthMinPct() {
			return (float)cardRulesModel.specialSkillRules.highHealthMinPct;
		}

		public int GetSmallPartyMaxSize() {
			return cardRulesModel.specialSkillRules.smallPartyMaxSize;
		}

		public int GetMinPartySize() {
			return cardRulesModel.specialSkillRules.minPartySize;
		}

		public int GetLargePartyMinSize() {
			return cardRulesModel.specialSkillRules.largePartyMinSize;
		}

		public int GetShardCostToEvo(int currentEvoLevel) {
			// Evo levels are 1-based, so level 2 reads index 1. A level outside 1..Count returns
			// -1.
			for(int i = 0 ; i < cardRulesModel.evoRules.shardCostsPerEvoLevel.Count ; i++) {
				if(currentEvoLevel == (i + 1)) {
					int txt = cardRulesModel.evoRules.shardCostsPerEvoLevel[i];

					return txt;
				}
			}
			
			return -1;
		}

		public int GetShardCostToUnlock(int firstEvoLevel) {
			// The loop is bounded by the count of shardCostsPerEvoLevel but reads
			// shardCostsToUnlockPerFirstEvoLevel, so the unlock list needs at least as many
			// entries as the evo cost list.
			for(int i = 0 ; i < cardRulesModel.evoRules.shardCostsPerEvoLevel.Count ; i++) {
				if(firstEvoLevel == (i + 1)) {
					int txt = cardRulesModel.evoRules.shardCostsToUnlockPerFirstEvoLevel[i];

					return txt;
				}
			}
			
			return -1;
		}

		public int GetShardCostAtBaseLevel(String cardDefinitionID) {
			
			CardDefinitionInfo cdi = cardDefinitionService.GetCardDefinition(cardDefinitionID);
			if(cdi != null) {
				
				int firstEvoLevel = cdi.firstEvoLevel;
				// The base-level cost is the cost to evolve from the card's first evo level, so a
				// -1 from GetShardCostToEvo is passed straight through.
				int cost = GetShardCostToEvo(firstEvoLevel);
				return cost;
			}
			
			Debug.LogError("Failed to find cardDefinitionID:"+cardDefinitionID);

			// An unknown card ID gives int.MaxValue here, unlike the -1 used by the other cost
			// lookups.
			return int.MaxValue;
		}

		public String GetIconForStatusEffect(combat.SkillActionResult.SkillActionResultFlag effect , combat.SkillAction.BuffStats affectedBuffStat) {
			
			// The lookup key is the flag's name. For buff and debuff flags, the stat's name is
			// appended directly with no separator; all other flags use the flag name alone.
			String statusEffect = effect.ToString();
			
			switch(effect)
			{
				case combat.SkillActionResult.SkillActionResultFlag.BuffStat:
				statusEffect += affectedBuffStat;
				break;	

				
				case combat.SkillActionResult.SkillActionResultFlag.DebuffStat:
				statusEffect += affectedBuffStat;
				break;
			}

			for(int i = 0 ; i < cardRulesModel.statusIcons.Count ; i++) {
				SkillStatusIconInfo ssii = cardRulesModel.statusIcons[i];
				if(ssii.statusEffect.Equals(statusEffect)) {
					return ssii.iconName;
				}
			}

			// When no icon entry matches the key, an empty string is returned.
			return String.Empty;
		}

		public string GetIconForCardMask()
		{
			return cardRulesModel.cardIconMaskName;
		}

		public string GetIconForCardShard()
		{
			return cardRulesModel.cardShardIconName;
		}

		public string GetIconForCardShardMask()
		{
			return cardRulesModel.cardShardIconMaskName;
		}

                public string GetIconForTrainingItem(int index) {

                        // Training item icons take a 0-based index, unlike the skill item icons
                        // below.
                        if (index >= 0 && index < cardRulesModel.trainingRules.trainingItemIcons.Count) {
                                return cardRulesModel.trainingRules.trainingItemIcons[index];
                        }

                        return String.Empty;
                }

                public string GetIconForSkillItem(int index) {

                        // Skill item icons are 1-based: index 1 reads the first icon. Index 0 or
                        // any out-of-range index gives an empty string.
                        int skillItemIndex = index - 1;
                        if (skillItemIndex >= 0 && skillItemIndex < cardRulesModel.trainingRules.skillItemIcons.Count) {
                                return cardRulesModel.trainingRules.skillItemIcons[skillItemIndex];
                        }

                        return String.Empty;
                }

		/// <summary>
		/// xpPerCardLevel holds the XP threshold for each level, where level = index + 1. Scanning
		/// from the top returns the highest level whose threshold xp reaches. With thresholds [0,
		/// 100, 250], xp 120 gives level 2.
		/// </summary>
		public int GetLevelForXP(int xp) {
			
			for(int i = (cardRulesModel.trainingRules.xpPerCardLevel.Count - 1) ; i >= 0 ; i--) {
				int levelAmount = cardRulesModel.trainingRules.xpPerCardLevel[i];
				if(xp >= levelAmount) {
					return i+1;
				}
			}
			
			// Reached only when xp is below even the first threshold; the list count, which is the
			// top level, is returned.
			return cardRulesModel.trainingRules.xpPerCardLevel.Count;
		}

		public int GetXPForLevel(int level) {
			
			// Level n returns the threshold at index n-1. Any level outside 1..Count falls back to
			// the top threshold.
			for(int i = 0 ; i < cardRulesModel.trainingRules.xpPerCardLevel.Count ; i++) {
				if((i+1) == level) {
					return cardRulesModel.trainingRules.xpPerCardLevel[i];
				}
			}
			
			return GetMaxXPValue();
		}

		public int GetMaxLevel() {
			return cardRulesModel.trainingRules.xpPerCardLevel.Count;
		}

		public int GetMaxXPValue() {
			// Requires a non-empty XP list, since index Count-1 is read directly.
			return cardRulesModel.trainingRules.xpPerCardLevel[cardRulesModel.trainingRules.xpPerCardLevel.Count-1];
		}

		public int GetGoldCostToEvo(int currentEvoLevel) {

			// Gold costs use the same 1-based evo level as shard costs. Out-of-range levels log an
			// error and return -1.
			if (currentEvoLevel > 0 && currentEvoLevel <= cardRulesModel.evoRules.goldCostsPerEvoLevel.Count) {
				return cardRulesModel.evoRules.goldCostsPerEvoLevel[currentEvoLevel-1];
			}
			
			Debug.LogError("GetGoldCostToEvo failed to find for currentEvoLevel:"+currentEvoLevel);
			return -1;
		}

		public int GetGoldCostToUnlock() {
			return cardRulesModel.evoRules.goldCostToUnlock;
		}

		public int GetMaxEvoLevel(){
			return cardRulesModel.evoRules.maxEvoLevel;
		}

		/// <summary>
		/// The first rule whose skillType matches decides the result. Only the first entry of each
		/// requirement list is checked, which is the requirement for skill level 1; an empty list
		/// means no requirement. The card's level is derived from its XP. A skill type with no rule
		/// logs an error and returns false.
		/// </summary>
		public bool IsSkillUnlockedForCard(SkillDefinitionInfo sdi, CardInfo ci) {

			if(ci == null) {
				return false;
			}
			
			for(int i = 0 ; i < cardRulesModel.skillRules.Count ; i++) {
				SkillRulesInfo sri = cardRulesModel.skillRules[i];
				
				if(sdi.skillType.Equals(sri.skillType)) {
					int ciLevel = GetLevelForXP(ci.xp);
					if(sri.charLevelRequired.Count > 0 && ciLevel < sri.charLevelRequired[0]) {
						return false;
					}

					int ciEquipmentLevel = ci.equipmentLevel;
					if(sri.equipmentLevelRequired.Count > 0 && ciEquipmentLevel < sri.equipmentLevelRequired[0]) {
						return false;
					}

					return true;
				}
			}
			
			Debug.LogError("IsSkillUnlockedForCard failed to find for skill:"+sdi.skillId);

			return false;
		}

		/// <summary>
		/// Same checks as the CardInfo overload, but the level is read directly from the card state
		/// instead of being derived from XP.
		/// </summary>
		public bool IsSkillUnlockedForCard(SkillDefinitionInfo sdi, CardStateInfo csi) {

			if(csi == null) {
				return false;
			}
			
			for(int i = 0 ; i < cardRulesModel.skillRules.Count ; i++) {
				SkillRulesInfo sri = cardRulesModel.skillRules[i];
				
				if(sdi.skillType.Equals(sri.skillType)) {
					int ciLevel = csi.level;
					if(sri.charLevelRequired.Count > 0 && ciLevel < sri.charLevelRequired[0]) {
						return false;
					}

					int ciEquipmentLevel = csi.equipmentLevel;
					if(sri.equipmentLevelRequired.Count > 0 && ciEquipmentLevel < sri.equipmentLevelRequired[0]) {
						return false;
					}

					return true;
				}
			}
			
			Debug.LogError("IsSkillUnlockedForCard failed to find for skill:"+sdi.skillId);

			return false;
		}

		public int GetMaxSkillLevel(SkillDefinitionInfo sdi) {

			for(int i = 0 ; i < cardRulesModel.skillRules.Count ; i++) {
				SkillRulesInfo sri = cardRulesModel.skillRules[i];

				if(sdi.skillType.Equals(sri.skillType)) {
					// The top skill level is one more than the number of upgrades, because level 1
					// needs no upgrade: three upgrades give level 4.
					return (sri.skillUpgrade.Count + 1);
				}
			}
			
			Debug.LogError("GetMaxSkillLevel failed to find for skill:"+sdi.skillId);

			return -1;
		}
		
		public int GetMaxSkillLevelAtCharacterLevel(SkillDefinitionInfo sdi, int charLevel) {

			for(int i = 0 ; i < cardRulesModel.skillRules.Count ; i++) {
				SkillRulesInfo sri = cardRulesModel.skillRules[i];
				
				if(sdi.skillType.Equals(sri.skillType)) {
					// charLevelRequired[j] is the character level needed for skill level j+1, and
					// scanning down returns the highest skill level reached. With [1, 10, 20] and
					// charLevel 15 the result is 2. If charLevel is below every entry, the outer
					// loop moves on and can end at -1.
					for(int j = sri.charLevelRequired.Count - 1 ; j >= 0 ; j--) {
						if (charLevel >= sri.charLevelRequired[j]) {
							return j+1;
						}
					}
				}
			}
			
			Debug.LogError("GetMaxSkillLevelAtCharacterLevel failed to find for charLevel:"+charLevel);
			
			return -1;
		}

		public int GetSkillUpgradeRequiredCharacterLevel(SkillDefinitionInfo sdi, int skillLevel) {

			for(int i = 0 ; i < cardRulesModel.skillRules.Count ; i++) {
				SkillRulesInfo sri = cardRulesModel.skillRules[i];
				
				if(sdi.skillType.Equals(sri.skillType)) {
					// skillLevel is used directly as the index, so this returns the requirement
					// for reaching skillLevel + 1. With [1, 10, 20], skillLevel 1 returns 10.
					if (skillLevel < sri.charLevelRequired.Count) {
						return sri.charLevelRequired[skillLevel];
					}
				}
			}
			
			Debug.LogError("GetSkillRequiredCharacterLevel failed to find for skillLevel:"+skillLevel);
			
			return -1;
		}

		public int GetSkillUpgradeRequiredEquipmentLevel(SkillDefinitionInfo sdi, int skillLevel) {

			for(int i = 0 ; i < cardRulesModel.skillRules.Count ; i++) {
				SkillRulesInfo sri = cardRulesModel.skillRules[i];

				if(sdi.skillType.Equals(sri.skillType)) {
					// Uses the same indexing as the character-level lookup: the entry at
					// skillLevel applies to the next skill level.
					if (skillLevel < sri.equipmentLevelRequired.Count) {
						return sri.equipmentLevelRequired[skillLevel];
					}
				}
			}
			
			Debug.LogError("GetSkillUpgradeRequiredEquipmentLevel failed to find for skillLevel:"+skillLevel);
			
			return -1;
		}

		public List<CostOptionInfo> GetSkillUpgradeCosts(SkillDefinitionInfo sdi, int skillLevel) {

			// skillUpgrade is 0-based, so skill level 1 reads the first upgrade's cost. Levels
			// below 1 return null without logging.
			int skillUpgradeIndex = skillLevel - 1;

			if (skillUpgradeIndex < 0) {
				return null;
			}

			for(int i = 0 ; i < cardRulesModel.skillRules.Count ; i++) {

				SkillRulesInfo sri = cardRulesModel.skillRules[i];

				if(sdi.skillType.Equals(sri.skillType)) {

					if (skillUpgradeIndex < sri.skillUpgrade.Count) {
						return sri.skillUpgrade[skillUpgradeIndex].upgradeCost;
					}
				}
			}

			Debug.LogError("GetSkillUpgradeCosts failed to find for skillLevel:"+skillLevel);
			
			return null;
		}

		public int GetGoldCostToTrain(int xpAmount){

			// The cost is XP times the per-XP gold rate, floored. For example, 7 XP at 0.4 gives
			// 2.8, which becomes 2.
			double goldCost = xpAmount*cardRulesModel.trainingRules.goldCostPerXPTrained;
			double goldCostFloored = Math.Floor(goldCost);

			return (int)goldCostFloored;
		}

		public int GetMaxTrainingItemTiers() {

			return cardRulesModel.trainingRules.xpPerTrainingItem.Count;
		}

		public int GetXpForTrainingItemAtTier(int tier) {

			// Tiers are 0-based; a tier at or past the count gives 0 XP.
			if(tier < cardRulesModel.trainingRules.xpPerTrainingItem.Count){
				return cardRulesModel.trainingRules.xpPerTrainingItem[tier];
			}

			return 0;
		}

		public ReadOnlyCollection<CostOptionInfo> GetGemCostToResetGuildBorrow()
		{
			return cardRulesModel.borrowCardGuildmateLimitPerPlayerPerDayResetCost.AsReadOnly();
		}

		public double GetBorrowRewardMultiplierForType(String type)
		{
			// Borrow types with no entry get a neutral multiplier of 1.
			if(cardRulesModel.borrowCardRewardMultiplierByBorrowType.ContainsKey(type))
			{
				return cardRulesModel.borrowCardRewardMultiplierByBorrowType[type];
			}

			return 1.0f;
		}

		public int GetBorrowGuildResetHour()
		{
			return cardRulesModel.borrowCardGuildmateLimitPerPlayerPerDayResetHour;
		}

	}
}
