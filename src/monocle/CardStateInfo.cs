/*
 * Holds one card's progression state (level, xp, evo level, skill levels and equipment) and
 * derives its stats from the linked CardDefinitionInfo. Populate or PopulateFromCardInfo must run
 * first, or the instance must be filled through CopyAttributes, because that sets the definition
 * reference that every stat getter and GetRatingWithEquipment read. Most stat getters follow the
 * same steps. They start from the definition's value, add a flat equipment modifier cached in a
 * 23-entry array indexed by the stat enum, add flat and then percent buffs when a CombatCardState
 * is passed, and scale by mission enemy type. CopyToCardInfo and PopulateFromCardInfo convert to
 * and from CardInfo, and CompareTo orders cards by level and then evo level, highest first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using jalvabex.prirovex.monocle.combat;

namespace jalvabex.prirovex.monocle
{
	// A card instance ("card" in the CardStats table).
	// Kind of out of order in that CardDefinitionInfo was implemented first with stats, and then we had to add equipment

	[Serializable]
	public class CardStateInfo : System.IComparable<CardStateInfo>
	{
    	public string cardDefinitionID;  				// The CardDefinitionInfo's cardDefinitionID value
        public int level;                				// The CardDefinitionInfo will use this to calculate stats
        /// <summary>
        /// Stored and copied to CardInfo, but no stat calculation in this class reads it.
        /// </summary>
        public int xp;
        /// <summary>
        /// Defaults to 1 on a new instance, and is passed with level into the definition's base and
        /// derived stat formulas.
        /// </summary>
        public int evoLevel = 1;
        public Dictionary<string, int> skillLevels;     // A map of skillId to the level of each card skill
        
        /// <summary>
        /// A new instance starts as Normal, but Populate overwrites it and sets Invalid when no
        /// type string is given; Minion and Boss scale stats, and Tutorial overrides max health.
        /// </summary>
        public MissionEnemyInfo.MissionEnemyTypes missionEnemyType = MissionEnemyInfo.MissionEnemyTypes.Normal; // is this for a normal card or a miniboss?
        
        public int equipmentLevel;							// There is one equipment level for every card (equips are not unique
        public List<bool> equipmentAtSlots;					// Whether there is equipment at each slot.
        /// <summary>
        /// Indexed by the integer value of SkillAction.Stats, entries 0 to 22; the size 23 must
        /// match the loop in UpdateStatModifiersFromEquipment and the Array.Copy in CopyAttributes.
        /// </summary>
        public float[] statModifiersFromEquipment = new float[23]; // Cumulative stats from the equipment attached to this card

        /// <summary>
        /// Leaves cardDefinitionInfo null, so Populate, PopulateFromCardInfo or CopyAttributes must
        /// fill the instance before any stat getter is called.
        /// </summary>
        public CardStateInfo()
		{
		}
		
		// CardDefinitionInfo, xpIn, level of the card, evolution level of the card, Equipment level, Stat boosts from Equpment, missionEnemyTypeString passed as a string to aviod including Mission stuff (which is self-contained) here, Equipment slots list.
		public void Populate(CardDefinitionInfo cdi, int xpIn, int cardLevel, int evoLevelIn, int equipmentLevelIn, Dictionary<SkillAction.Stats, float> statModifiersFromEquipmentIn, string missionEnemyTypeString = "", List<bool> equipmentAtSlotsIn = null)
		{
			// The definition reference is stored first, because every stat getter and the rating
			// dereference it.
			cardDefinitionInfo = cdi;
			cardDefinitionID = cdi.cardDefinitionID;
			
			// We use this to calculate the stats from the card definition
			xp = xpIn;
			level = cardLevel;
			evoLevel = evoLevelIn;
			equipmentLevel = equipmentLevelIn;
			// Skill levels are cleared here, so after a fresh Populate GetSkillLevel returns 0 for
			// every skill until a map is assigned.
			skillLevels = null;
			// Null when no list is passed; the slot queries then report zero slots and nothing
			// equipped.
			equipmentAtSlots = equipmentAtSlotsIn;

			if (string.IsNullOrEmpty(missionEnemyTypeString))
			{
				missionEnemyType = MissionEnemyInfo.MissionEnemyTypes.Invalid;
			}
			else
			{
				// Enum.Parse is case-sensitive and throws ArgumentException for a name that is not
				// in MissionEnemyTypes.
				missionEnemyType = (MissionEnemyInfo.MissionEnemyTypes) Enum.Parse(typeof(MissionEnemyInfo.MissionEnemyTypes), missionEnemyTypeString);
			}

			// Must run after missionEnemyType is set, because that method skips Minion cards; a
			// Minion keeps whatever the array already held, which is all zeros on a new instance.
			UpdateStatModifiersFromEquipment(statModifiersFromEquipmentIn);
		}

        /// <summary>
        /// Debug text with id, level and xp, each on its own line after a leading newline.
        /// </summary>
        public override string ToString()
        {
            string output = string.Empty;
            output += "\nid " + cardDefinitionID;
            output += "\nlevel " + level;
            output += "\nxp " + xp;

            return output;
        }

		public void UpdateStatModifiersFromEquipment(Dictionary<SkillAction.Stats, float> statModifiersFromEquipmentIn)
		{
			// For any type other than Minion, the input dictionary must be non-null because
			// ContainsKey is called on it.
			if (missionEnemyType != MissionEnemyInfo.MissionEnemyTypes.Minion)
			{
                // Every entry is rewritten, so a stat missing from the input resets to 0 rather
                // than keeping an earlier value.
                for (int i = 0; i < 23; ++i)
                {
                    SkillAction.Stats stat = (SkillAction.Stats)i;
                    if (statModifiersFromEquipmentIn.ContainsKey(stat))
                    {
                        this.statModifiersFromEquipment[i] = statModifiersFromEquipmentIn[stat];
                    }
                    else
                    {
                        this.statModifiersFromEquipment[i] = 0;
                    }
                }
            }
		}


		public int GetSkillLevel(SkillDefinitionInfo skillDefinitionInfo)
        {
            return GetSkillLevel(skillDefinitionInfo.skillId);
        }

        /// <summary>
        /// Linear scan with ordinal string equality; returns 0 when the map is null or the id is
        /// absent, so unknown skills count as level 0.
        /// </summary>
        public int GetSkillLevel(string skillId)
        {
            if (skillLevels != null)
            {
                foreach (KeyValuePair<string, int> entry in skillLevels)
                {
                    if (entry.Key.Equals(skillId))
                    {
                        return entry.Value;
                    }
                }
            }

            return 0;
        }

		public string GetEquipmentProgressionID()
		{
			return cardDefinitionInfo.equipmentProgressionDefID;
		}

		public int GetEquipmentLevel()
		{
			return equipmentLevel;
		}

		public int GetNumEquipmentSlots()
		{
			// Populate can leave equipmentAtSlots null when no list is passed; that counts as no slots.
			return equipmentAtSlots != null ? equipmentAtSlots.Count : 0;
		}

		public bool HasEquipmentAtSlot(int slotIndex)
		{
			// A null list, a negative index, or an index at or past Count all give false instead
			// of throwing.
			if (equipmentAtSlots != null && slotIndex >= 0 && slotIndex < equipmentAtSlots.Count)
			{
				return equipmentAtSlots[slotIndex];
			}
			else
			{
				return false;
			}
		}

		// Helper function that returns if all equipment slots have equipment.
		public bool FullyEquipped()
		{
			// Make sure some list exists - want this to evaluate to false.
			if (equipmentAtSlots != null && equipmentAtSlots.Count > 0)
			{
				return equipmentAtSlots.TrueForAll(e => e);
			}

			return false;
		}

        public float GetModifiersFromEquipment(SkillAction.Stats stat)
		{
			// A stat whose integer value is 23 or more would fall outside the array and throw
			// IndexOutOfRangeException.
			float modifier = statModifiersFromEquipment[(int)stat];
			return modifier;
		}

		/// <summary>
		/// No CombatCardState is passed, so buffs never count. Example: attack 100, defense 80,
		/// special attack 90, special defense 70, speed 50 × 1.2 = 60, max health 1000 × 0.2 = 200,
		/// equipment level 2 × 50 = 100, and skill levels summing to 3 × 10 = 30 give a total of
		/// 730. The final int cast truncates any fraction.
		/// </summary>
		public int GetRatingWithEquipment()
		{
			float cardStatSpeedMultiplier = 1.2f;			// Intentionally prioritize the cardStatSpeed out of special caution below. Not smart for where to prioritize, but designers know best. :)
			float cardStatMaxHealthMultiplier = 0.2f;
			float cardRating = 0;
			
			// When changing these, remember to update CardDefinition's algorithms too.
			cardRating += GetNormalAttackWithEquipmentAndOngoingEffects();
			cardRating += GetNormalDefenseWithEquipmentAndOngoingEffects();
			cardRating += GetSpecialAttackWithEquipmentAndOngoingEffects();
			cardRating += GetSpecialDefenseWithEquipmentAndOngoingEffects();
			cardRating += GetSpeedWithEquipmentAndOngoingEffects() * cardStatSpeedMultiplier;
			cardRating += GetMaxHealthWithEquipmentAndOngoingEffects() * cardStatMaxHealthMultiplier;

			cardRating += GetEquipmentLevel() * 50;

			// Adding a calc for skill-based power.
			int totalSkillLevel = 0;
			// Only skills listed in the definition count; entries in skillLevels for any other id
			// are ignored.
			for (int i = 0; i < cardDefinitionInfo.skillsList.Count; ++i)
			{
				SkillDefinitionInfo skillDefinitionInfo = cardDefinitionInfo.skillsList[i];
				totalSkillLevel += GetSkillLevel(skillDefinitionInfo.skillId);
			}
			cardRating += totalSkillLevel * 10;

			return (int)cardRating;
		}

		/// <summary>
		/// Minion lowers and Boss raises the value by value × scalarAdjustment, and every other
		/// type returns it unchanged. Example with 100 and 0.5: Minion gives 50 and Boss gives 150.
		/// Speed passes 0.15, giving 85 and 115.
		/// </summary>
		public float AdjustStatBasedOnMissionEnemyType(float value, float scalarAdjustment)
		{
			switch(missionEnemyType)
			{
				case MissionEnemyInfo.MissionEnemyTypes.Normal:
                default:
					break;
				case MissionEnemyInfo.MissionEnemyTypes.Minion:  // All stats decreased by a set percentage
					value -= value * scalarAdjustment;
					break;
				case MissionEnemyInfo.MissionEnemyTypes.Boss:  // All stats increased by a set percentage
					value += value * scalarAdjustment;
					break;
			}

			return value;
		}
		
		/// <summary>
		/// Starts from the definition's base value at the current level and evo level and adds the
		/// flat equipment modifier. With a combat state, the flat buff is added before the percent
		/// buff multiplies the running total. Example: base 40 + equipment 10 + buff 5 = 55, and a
		/// 0.2 buff gives 66. No mission enemy scaling applies. Convert.ToInt32 rounds to the
		/// nearest integer, with ties going to even.
		/// </summary>
		public int GetPowerWithEquipmentAndOngoingEffects(CombatCardState combatCardState = null)
		{
			CardDefinitionInfo.DerivedPowerStatValue powerObj = new CardDefinitionInfo.DerivedPowerStatValue();
			float power = cardDefinitionInfo.GetBaseStatValue(level, evoLevel, powerObj);
			power += GetModifiersFromEquipment(SkillAction.Stats.Power);
			if (combatCardState != null)
			{
				power += combatCardState.GetOngoingBuffStatEffectAdd(SkillAction.Stats.Power);
				power += power * combatCardState.GetOngoingBuffStatEffectAddPct(SkillAction.Stats.Power);
			}
			
			return Convert.ToInt32(power);
		}

		/// <summary>
		/// Follows the same steps and order as power, for the Wits stat.
		/// </summary>
		public int GetWitsWithEquipmentAndOngoingEffects(CombatCardState combatCardState = null)
		{
			CardDefinitionInfo.DerivedWitsStatValue witsObj = new CardDefinitionInfo.DerivedWitsStatValue();
			float wits = cardDefinitionInfo.GetBaseStatValue(level, evoLevel, witsObj);
			wits += GetModifiersFromEquipment(SkillAction.Stats.Wits);
			if (combatCardState != null)
			{
				wits += combatCardState.GetOngoingBuffStatEffectAdd(SkillAction.Stats.Wits);
				wits += wits * combatCardState.GetOngoingBuffStatEffectAddPct(SkillAction.Stats.Wits);
			}
			
			return Convert.ToInt32(wits);
		}

		/// <summary>
		/// Follows the same steps and order as power, for the Agility stat.
		/// </summary>
		public int GetAgilityWithEquipmentAndOngoingEffects(CombatCardState combatCardState = null)
		{
			CardDefinitionInfo.DerivedAgilityStatValue agilityObj = new CardDefinitionInfo.DerivedAgilityStatValue();
			float agility = cardDefinitionInfo.GetBaseStatValue(level, evoLevel, agilityObj);
			agility += GetModifiersFromEquipment(SkillAction.Stats.Agility);
			if (combatCardState != null)
			{
				agility += combatCardState.GetOngoingBuffStatEffectAdd(SkillAction.Stats.Agility);
				agility += agility * combatCardState.GetOngoingBuffStatEffectAddPct(SkillAction.Stats.Agility);
			}

			return Convert.ToInt32(agility);
		}

		public int GetSpeedWithEquipmentAndOngoingEffects(CombatCardState combatCardState = null)
		{
			float speed = cardDefinitionInfo.speed;
			// The equipment modifier is truncated to a whole number before it is added, which
			// power, wits and agility do not do.
			speed += (int)GetModifiersFromEquipment(SkillAction.Stats.Speed);
			if (combatCardState != null)
			{
				speed += combatCardState.GetOngoingBuffStatEffectAdd(SkillAction.Stats.Speed);
				speed += speed * combatCardState.GetOngoingBuffStatEffectAddPct(SkillAction.Stats.Speed);
			}

			// Scaling comes last, after buffs, and uses 15% instead of the 50% used by the other
			// scaled stats.
			speed = AdjustStatBasedOnMissionEnemyType(speed, 0.15f);
			return Convert.ToInt32(speed);
		}

		public int GetPersistenceWithEquipmentAndOngoingEffects(CombatCardState combatCardState = null)
		{
			float persistence = (float)cardDefinitionInfo.persistence;
			persistence += (int)GetModifiersFromEquipment(SkillAction.Stats.Persistence);
			if (combatCardState != null)
			{
				persistence += combatCardState.GetOngoingBuffStatEffectAdd(SkillAction.Stats.Persistence);
				persistence += persistence * combatCardState.GetOngoingBuffStatEffectAddPct(SkillAction.Stats.Persistence);
			}
			
			// Scaled by 50% for Minion and Boss after buffs; the equipment modifier above was
			// truncated first.
			persistence = AdjustStatBasedOnMissionEnemyType(persistence, 0.5f);
			return Convert.ToInt32(persistence);
		}

		public int GetResistanceWithEquipmentAndOngoingEffects(CombatCardState combatCardState = null)
		{
			float resistance = (float)cardDefinitionInfo.resistance;
			resistance += (int)GetModifiersFromEquipment(SkillAction.Stats.Resistance);
			if (combatCardState != null)
			{
				resistance += combatCardState.GetOngoingBuffStatEffectAdd(SkillAction.Stats.Resistance);
				resistance += resistance * combatCardState.GetOngoingBuffStatEffectAddPct(SkillAction.Stats.Resistance);
			}
			
			resistance = AdjustStatBasedOnMissionEnemyType(resistance, 0.5f);
			return Convert.ToInt32(resistance);
		}

		/// <summary>
		/// Returned as a float, with no rounding and no mission enemy scaling.
		/// </summary>
		public float GetCriticalMultiplierWithEquipmentAndOngoingEffects(CombatCardState combatCardState = null)
		{
			float criticalMultiplier = (float)cardDefinitionInfo.criticalMultiplier;
			criticalMultiplier += GetModifiersFromEquipment(SkillAction.Stats.CriticalMultiplier);
			if (combatCardState != null)
			{
				criticalMultiplier += combatCardState.GetOngoingBuffStatEffectAdd(SkillAction.Stats.CriticalMultiplier);
				criticalMultiplier += criticalMultiplier * combatCardState.GetOngoingBuffStatEffectAddPct(SkillAction.Stats.CriticalMultiplier);
			}

			return criticalMultiplier;
		}

        /// <summary>
        /// The attack, defense, crit rate, accuracy, pierce and max health getters all delegate to
        /// the shared derived-stat helper, passing the matching definition entry.
        /// </summary>
        public int GetNormalAttackWithEquipmentAndOngoingEffects(CombatCardState combatCardState = null)
        {
            return GetDerivedStatValueFromBaseStatWithEquipmentAndOngoingEffects(cardDefinitionInfo.normalAttack, combatCardState);
        }

		public int GetSpecialAttackWithEquipmentAndOngoingEffects(CombatCardState combatCardState = null)
		{
			return GetDerivedStatValueFromBaseStatWithEquipmentAndOngoingEffects(cardDefinitionInfo.specialAttack, combatCardState);
		}

		public int GetNormalDefenseWithEquipmentAndOngoingEffects(CombatCardState combatCardState = null)
		{
			return GetDerivedStatValueFromBaseStatWithEquipmentAndOngoingEffects(cardDefinitionInfo.normalDefense, combatCardState);
		}

		public int GetSpecialDefenseWithEquipmentAndOngoingEffects(CombatCardState combatCardState = null)
		{
			return GetDerivedStatValueFromBaseStatWithEquipmentAndOngoingEffects(cardDefinitionInfo.specialDefense, combatCardState);
		}

        public int GetNormalCritRateWithEquipmentAndOngoingEffects(CombatCardState combatCardState = null)
        {
            return GetDerivedStatValueFromBaseStatWithEquipmentAndOngoingEffects(cardDefinitionInfo.normalCriticalRate, combatCardState);
        }

        public int GetSpecialCritRateWithEquipmentAndOngoingEffects(CombatCardState combatCardState = null)
        {
            return GetDerivedStatValueFromBaseStatWithEquipmentAndOngoingEffects(cardDefinitionInfo.specialCriticalRate, combatCardState);
        }

		public int GetNormalAccuracyValueWithEquipmentAndOngoingEffects(CombatCardState combatCardState = null)
		{
			return GetDerivedStatValueFromBaseStatWithEquipmentAndOngoingEffects(cardDefinitionInfo.normalAccuracy, combatCardState);
		}

		public int GetSpecialAccuracyWithEquipmentAndOngoingEffects(CombatCardState combatCardState = null)
		{
			return GetDerivedStatValueFromBaseStatWithEquipmentAndOngoingEffects(cardDefinitionInfo.specialAccuracy, combatCardState);
		}

		public int GetNormalPierceWithEquipmentAndOngoingEffects(CombatCardState combatCardState = null)
		{
			return GetDerivedStatValueFromBaseStatWithEquipmentAndOngoingEffects(cardDefinitionInfo.normalPierce, combatCardState);
		}

		public int GetSpecialPierceWithEquipmentAndOngoingEffects(CombatCardState combatCardState = null)
		{
			return GetDerivedStatValueFromBaseStatWithEquipmentAndOngoingEffects(cardDefinitionInfo.specialPierce, combatCardState);
		}

		public int GetNormalEvasionValueWithEquipmentAndOngoingEffects(CombatCardState combatCardState = null)
		{
			// Unlike speed, evasion keeps the fractional part of the equipment modifier; the value
			// is then scaled by 50% for Minion and Boss.
			float normalEvasion = (float)cardDefinitionInfo.normalEvasion;
			normalEvasion += GetModifiersFromEquipment(SkillAction.Stats.NormEvasion);
			if (combatCardState != null)
			{
				normalEvasion += combatCardState.GetOngoingBuffStatEffectAdd(SkillAction.Stats.NormEvasion);
				normalEvasion += normalEvasion * combatCardState.GetOngoingBuffStatEffectAddPct(SkillAction.Stats.NormEvasion);
			}
			
			normalEvasion = AdjustStatBasedOnMissionEnemyType(normalEvasion, 0.5f);
			return Convert.ToInt32(normalEvasion);
		}

		public int GetSpecialEvasionValueWithEquipmentAndOngoingEffects(CombatCardState combatCardState = null)
		{
			float specialEvasion = (float)cardDefinitionInfo.specialEvasion;
			specialEvasion += GetModifiersFromEquipment(SkillAction.Stats.SpecEvasion);
			if (combatCardState != null)
			{
				specialEvasion += combatCardState.GetOngoingBuffStatEffectAdd(SkillAction.Stats.SpecEvasion);
				specialEvasion += specialEvasion * combatCardState.GetOngoingBuffStatEffectAddPct(SkillAction.Stats.SpecEvasion);
			}
			
			specialEvasion = AdjustStatBasedOnMissionEnemyType(specialEvasion, 0.5f);
			return Convert.ToInt32(specialEvasion);
		}

		public int GetNormalCritProtectionValueWithEquipmentAndOngoingEffects(CombatCardState combatCardState = null)
		{
			// Crit protection values get equipment and buffs but skip mission enemy scaling.
			float normalCriticalProtection = (float)cardDefinitionInfo.normalCriticalProtection;
			normalCriticalProtection += GetModifiersFromEquipment(SkillAction.Stats.NormCritProtection);
			if (combatCardState != null)
			{
				normalCriticalProtection += combatCardState.GetOngoingBuffStatEffectAdd(SkillAction.Stats.NormCritProtection);
				normalCriticalProtection += normalCriticalProtection * combatCardState.GetOngoingBuffStatEffectAddPct(SkillAction.Stats.NormCritProtection);
			}
			
			return Convert.ToInt32(normalCriticalProtection);
		}

		public int GetSpecialCritProtectionValueWithEquipmentAndOngoingEffects(CombatCardState combatCardState = null)
		{
			float specialCriticalProtection = (float)cardDefinitionInfo.specialCriticalProtection;
			specialCriticalProtection += GetModifiersFromEquipment(SkillAction.Stats.SpecCritProtection);
			if (combatCardState != null)
			{
				specialCriticalProtection += combatCardState.GetOngoingBuffStatEffectAdd(SkillAction.Stats.SpecCritProtection);
				specialCriticalProtection += specialCriticalProtection * combatCardState.GetOngoingBuffStatEffectAddPct(SkillAction.Stats.SpecCritProtection);
			}
			
			return Convert.ToInt32(specialCriticalProtection);
		}

		public int GetMaxHealthWithEquipmentAndOngoingEffects(CombatCardState combatCardState = null)
		{
			return GetDerivedStatValueFromBaseStatWithEquipmentAndOngoingEffects(cardDefinitionInfo.health, combatCardState);
		}

		/// <summary>
		/// The level and evoLevel parameters hide the fields, so the result reflects the values
		/// passed in. Only the definition's base value is returned, rounded, with no equipment or
		/// buff terms.
		/// </summary>
		public int GetBaseStatValueWithEquipmentAndOngoingEffects(int level, int evoLevel, CardDefinitionInfo.DerivedStatValue psv)
		{
			float attack = cardDefinitionInfo.GetBaseStatValue(level, evoLevel, psv);
			return Convert.ToInt32(attack);
		}
		
		/// <summary>
		/// Works in two stages. First, modifiers on the underlying base stat go into the
		/// definition's derived formula: equipment plus flat buff as one sum, and the buff percent
		/// separately. Then the derived stat's own equipment modifier (truncated), flat buff and
		/// percent buff are applied, followed by 50% mission enemy scaling.
		/// </summary>
		public int GetDerivedStatValueFromBaseStatWithEquipmentAndOngoingEffects(CardDefinitionInfo.DerivedStatValue dsv, CombatCardState combatCardState)
		{
			float baseModifierFromEquipment = GetModifiersFromEquipment(dsv.GetBaseStat());
			float baseModifierFromBuffs = 0f;
			float baseModifierPctFromBuffs = 0f;
			if (combatCardState != null)
			{
				baseModifierFromBuffs = combatCardState.GetOngoingBuffStatEffectAdd(dsv.GetBaseStat());
				baseModifierPctFromBuffs = combatCardState.GetOngoingBuffStatEffectAddPct(dsv.GetBaseStat());
			}
			float statMultiplier = 1; // Was originally for gathering effects.  Can not have that here since this is the data model and not the view.  The func should take in a multiplier but for now we will just have this number be calculated inside.

            float statValue = (float)cardDefinitionInfo.GetDerivedStatValue(level, evoLevel, dsv, statMultiplier, baseModifierFromEquipment + baseModifierFromBuffs, baseModifierPctFromBuffs);
			statValue += (int)GetModifiersFromEquipment(dsv.Stat);
			if (combatCardState != null)
			{
                statValue += combatCardState.GetOngoingBuffStatEffectAdd(dsv.Stat);
                statValue += statValue * combatCardState.GetOngoingBuffStatEffectAddPct(dsv.Stat);

            } 

			// Scaling applies to the full value, with all equipment and buffs already included.
			statValue = AdjustStatBasedOnMissionEnemyType(statValue, 0.5f);

			// Special case for the "Tutorial" enemies to keep them using the MaxHealth designated ourside of the card defs.
			if (missionEnemyType == MissionEnemyInfo.MissionEnemyTypes.Tutorial && dsv.Stat == SkillAction.Stats.MaxHealth)
			{
				// The computed value is discarded, so equipment, buffs and level have no effect on
				// a Tutorial enemy's max health.
				return 10;
			}

            return Convert.ToInt32(statValue);
        }
		
		/// <summary>
		/// Copies the progress fields into a new CardInfo; the card level, missionEnemyType and the
		/// equipment modifier array are not copied here.
		/// </summary>
		public CardInfo CopyToCardInfo()
		{
			CardInfo newCardInfo = new CardInfo();

			newCardInfo.cardID = cardDefinitionID;
			newCardInfo.xp = xp;
			newCardInfo.evoLevel = evoLevel;
			// As in Clone, a null collection (right after Populate) stays null in the copy.
			newCardInfo.skillLevels = skillLevels != null ? new Dictionary<string, int>(skillLevels) : null;
			newCardInfo.equipmentLevel = equipmentLevel;
			newCardInfo.equipmentAtSlots = equipmentAtSlots != null ? new List<bool>(equipmentAtSlots) : null;
			
			return newCardInfo;
		}			

		/// <summary>
		/// Populate clears skillLevels and leaves equipmentAtSlots null, because no slot list is
		/// passed to it; the lines below then restore both from ci.
		/// </summary>
		public void PopulateFromCardInfo(CardInfo ci, CardDefinitionInfo cdi, int cardLevel, Dictionary<SkillAction.Stats, float> statModifiersFromEquipmentIn, string missionEnemyTypeString = "")
		{
			// missionEnemyTypeString is passed on, so Minion cards skip the copy below.
			Populate(cdi, ci.xp, cardLevel, ci.evoLevel, ci.equipmentLevel, statModifiersFromEquipmentIn, missionEnemyTypeString);

			if (missionEnemyType != MissionEnemyInfo.MissionEnemyTypes.Minion)
			{
				// Assigned by reference, so this instance and ci share the same dictionary and
				// list, and edits through either one are seen by both.
				skillLevels = ci.skillLevels;
				equipmentAtSlots = ci.equipmentAtSlots;
			}
		}

		/// <summary>
		/// The clone shares the same CardDefinitionInfo object but gets its own copies of the
		/// collections and the modifier array.
		/// </summary>
		public CardStateInfo Clone()
		{
			var copy = new CardStateInfo();
			CopyAttributes(copy);
			return copy;
		}

		protected void CopyAttributes(CardStateInfo csi)
		{
			// A null target is ignored and nothing is copied.
			if (csi != null)
			{
				csi.cardDefinitionID = this.cardDefinitionID;
				csi.level = this.level;
				csi.xp = this.xp;
				csi.evoLevel = this.evoLevel;
				// Both collections are copied, so the clone does not share them with this
				// instance. A null collection stays null in the clone.
				csi.skillLevels = this.skillLevels != null ? new Dictionary<string, int>(this.skillLevels) : null;
				csi.equipmentLevel = equipmentLevel;
				csi.equipmentAtSlots = equipmentAtSlots != null ? new List<bool>(equipmentAtSlots) : null;
				csi.missionEnemyType = this.missionEnemyType;
				csi.cardDefinitionInfo = this.cardDefinitionInfo;
				Array.Copy(statModifiersFromEquipment, csi.statModifiersFromEquipment, 23);				
			}
		}

        /// <summary>
        /// Comparing other to this reverses the usual order, so higher levels sort first, and equal
        /// levels fall back to higher evo level first. Example: a level 10 card precedes a level 5
        /// card. A null other throws.
        /// </summary>
        public int CompareTo(CardStateInfo other)
        {
            int levelComparison = System.Collections.Generic.Comparer<int>.Default.Compare(other.level, level);
			if (levelComparison == 0)
			{
				return other.evoLevel.CompareTo(evoLevel);
			}
			return levelComparison;           
        }

        /// <summary>
        /// Set by Populate and shared by reference through CopyAttributes; every stat getter, the
        /// rating and GetEquipmentProgressionID dereference it.
        /// </summary>
        public CardDefinitionInfo cardDefinitionInfo;
	}
}
