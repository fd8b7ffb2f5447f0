/*
 * Holds equipment rules loaded from JSON and answers questions about them: which item sits in a
 * progression slot, the highest equipment level a character level permits, and the stat boosts
 * that equipment grants. Read must run first; it replaces the model and rebuilds two lookup maps,
 * one from stat-name strings to SkillAction.Stats and one from equipment ID to definition.
 * Progressions are found by ID, falling back to the model's default progression.
 * GetAllBoostsFromPreviousEquipmentLevels totals every level below a given level, and
 * GetMaximumBoostsForCharacterLevel and GetStatModifersFromEquipment add items of the current
 * level on top of it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using jalvabex.prirovex.monocle.combat;

namespace jalvabex.prirovex.monocle
{
    public class EquipmentRulesService
    {
        public EquipmentRulesService() {}

        /// <summary>
        /// Null until Read runs, and most methods dereference it without a check;
        /// GetEquipmentDefinition by ID reads only the ID map and so returns null before Read.
        /// </summary>
        protected EquipmentRulesModel equipmentRulesModel { get; set; }

        protected string version;

        // Stat strings --> enums
        private Dictionary<string, SkillAction.Stats> stringToEnumDictionary = new Dictionary<string, SkillAction.Stats>();

        // Equipment ID --> Definition
        private Dictionary<string, EquipmentDefinition> idToDefinitionDictionary = new Dictionary<string, EquipmentDefinition>();


        /// <summary>
        /// Deserializes with LitJson and then rebuilds both lookup maps from scratch, so a second
        /// call fully replaces the earlier rules. The model and version are replaced before the
        /// maps are rebuilt, so if a rebuild throws, the new model sits beside partly filled maps.
        /// </summary>
        public void Read(string json, string newVersion)
        {
            equipmentRulesModel = LitJson.JsonMapper.ToObject<EquipmentRulesModel>(json);
            version = newVersion;

            // Store stat strings as enums
            stringToEnumDictionary.Clear();
            // Keys are the enum member names, so stat strings in the JSON must match them exactly,
            // including case; the boost methods look stats up with the indexer, which throws
            // KeyNotFoundException for any other name.
            foreach (SkillAction.Stats stat in Enum.GetValues(typeof(SkillAction.Stats)).Cast<SkillAction.Stats>())
            {
                stringToEnumDictionary.Add(stat.ToString(), stat);
            }

            // Build dictionary from id -> Equipment Definition for faster lookups
            idToDefinitionDictionary.Clear();
            for (int i = 0; i < equipmentRulesModel.equipmentDefs.Count; i++)
            {
                EquipmentDefinition eqDef = equipmentRulesModel.equipmentDefs[i];
                // Add throws ArgumentException when two definitions share an ID and
                // ArgumentNullException for a null ID, stopping the rebuild at that entry.
                idToDefinitionDictionary.Add(eqDef.id, eqDef);
            }
        }

        public string GetIconForEquipmentLevel(int equipmentLevel)
        {
            // Level 1 maps to the first icon; level 0, a negative level or one past the end of the
            // list returns an empty string rather than throwing.
            int index = equipmentLevel - 1; // Assumes levels are 1..N and List iconslist[0..N-1]
            if (index >= 0 && index < equipmentRulesModel.equipmentLevelIcons.Count)
            {
                return equipmentRulesModel.equipmentLevelIcons[index];
            }
            return string.Empty;
        }

        public string GetIconForDisabledEquipmentLevel()
        {
            return equipmentRulesModel.equipmentdisabledIcon;
        }

        public int GetMaxPossibleEquipmentLevel(string progressionDefId)
        {
            // Counts the sets in the progression, with an unknown ID falling back to the default
            // progression; 1 is returned when no progression is found or it has no sets, so
            // callers never get 0.
            EquipmentProgressionDefinition progressionDef = GetEquipmentProgression(progressionDefId);
            if (progressionDef != null && progressionDef.setsPerLevel.Count > 0)
            {
                return progressionDef.setsPerLevel.Count;
            }
            return 1; // Default when no levels exist 
        }

        public int GetMaxAllowedEquipmentLevelForCharacter(CardStateInfo cardStateInfo)
        {
            // Uses the card's own level and its progression ID; a null or empty ID resolves to the
            // default progression.
            return GetMaxAllowedEquipmentLevelForCharLevel(cardStateInfo.level, cardStateInfo.GetEquipmentProgressionID());
        }

        public int GetMaxAllowedEquipmentLevelForCharLevel(int characterLevel, string progressionDefId)
        {
            // Used without a null check, so a NullReferenceException follows when neither the
            // given nor the default progression exists.
            EquipmentProgressionDefinition epd = GetEquipmentProgression(progressionDefId);
            int maxEqLevelForCharacter = epd.setsPerLevel.Count;

            // For each EquipmentLevel, check each equipment in its list; if the character is not
            // of sufficient level, they can only equip equipment of the previous level.
            // Stop at the first equipment that isn't valid.
            for (int eqLevel = 0; eqLevel < epd.setsPerLevel.Count; eqLevel++)
            {
                List<string> equipmentIds = epd.setsPerLevel[eqLevel];
                for (int i = 0; i < equipmentIds.Count; i++)
                {
                    EquipmentDefinition eqDef = GetEquipmentDefinition(equipmentIds[i]);
                    if (eqDef != null)
                    {
                        // Returns the 1-based number of the level holding the first item the
                        // character is too low for. Example: sets [[a req 1, b req 5], [c req
                        // 10]]; character level 3 stops at b and returns 1, level 7 stops at c and
                        // returns 2, and level 12 passes every item and returns 2, the set count.
                        if (characterLevel < eqDef.requiredLevel)
                        {
                            return eqLevel + 1; // equipment levels start from 1, not 0
                        }
                    }
                    else
                    {
                        // An item with no definition is logged and skipped, so it never limits the
                        // level.
                        Debug.LogError("Failed to find Equipment Definition " + equipmentIds[i]);
                    }
                }
            }

            // character can equip any available equipment
            return maxEqLevelForCharacter;
        }

        /// <summary>
        /// Unlike GetEquipmentProgression, an unknown progression ID does not fall back to the
        /// default; only a null or empty ID does. The level is 1-based and the slot 0-based: level
        /// 2, slot 0 reads setsPerLevel[1][0].
        /// </summary>
        public string GetEquipmentID(string progressionDefId, int equipmentLevel, int slotIndex)
        {
            int equipVecIndex = equipmentLevel - 1; // zero-based, so subtract 1
            if (string.IsNullOrEmpty(progressionDefId))
            {
                progressionDefId = equipmentRulesModel.defaultProgressionDefID;
            }

            for(int i=0; i < equipmentRulesModel.progressionDefs.Count; ++i)
            {
                EquipmentProgressionDefinition progDef = equipmentRulesModel.progressionDefs[i];
                // If several progressions share an ID, the first with an in-range level and slot
                // wins; any miss ends in the logged error and an empty string.
                if(progDef.id.Equals(progressionDefId) && 
                   equipVecIndex >= 0 &&
                   equipVecIndex < progDef.setsPerLevel.Count)
                {
                    List<string> equipmentAtLevel = progDef.setsPerLevel[equipVecIndex];
                    if(slotIndex >=0 && slotIndex < equipmentAtLevel.Count)
                    {
                        return equipmentAtLevel[slotIndex];
                    }
                }
            }

            Debug.LogError("GetEquipmentID failed for progressionDefId:" + progressionDefId + " equipmentLevel:" + equipmentLevel + " slotIndex:" + slotIndex);
            return string.Empty;
        }

        public string GetEquipmentCurrencyName(string progressionDefId, int equipmentLevel, int slotIndex)
        {
            // A failed lookup has already been logged inside GetEquipmentID, so it logs twice
            // before an empty string is returned.
            string eqId = GetEquipmentID(progressionDefId, equipmentLevel, slotIndex);
            if (!string.IsNullOrEmpty(eqId))
            {
                return MonocleGameConstants.GetEquipmentCurrencyName(eqId);
            }

            Debug.LogError("GetEquipmentCurrencyName failed for progressionDefId:" + progressionDefId + " equipmentLevel:" + equipmentLevel + " slotIndex:" + slotIndex);
            return string.Empty;
        }

        /// <summary>
        /// Together with GetEquipmentDefinition(int) this walks all definitions in the order they
        /// appear in the JSON.
        /// </summary>
        public int GetNumEquipmentDefinitions()
        {
            return equipmentRulesModel.equipmentDefs.Count;
        }

        public EquipmentDefinition GetEquipmentDefinition(string equipmentId)
        {
            // ContainsKey throws ArgumentNullException for a null ID; an unknown ID returns null
            // without any log entry.
            if (idToDefinitionDictionary.ContainsKey(equipmentId))
            {
                return idToDefinitionDictionary[equipmentId];
            }
            return null;
        }

        public EquipmentDefinition GetEquipmentDefinition(int index)
        {
            // Out-of-range indexes are logged and give null.
            if (index >= 0 && index < equipmentRulesModel.equipmentDefs.Count)
            {
                return equipmentRulesModel.equipmentDefs[index];
            }
            Debug.LogError("GetEquipmentDefinition failed for index" + index);
            return null;
        }

        public EquipmentProgressionDefinition GetEquipmentProgression(string progressionId)
        {
            // A null or empty ID means the default progression; otherwise the list is searched
            // linearly and the first matching ID wins.
            if (string.IsNullOrEmpty(progressionId))
            {
                progressionId = equipmentRulesModel.defaultProgressionDefID;
            }

            for(int i=0; i < equipmentRulesModel.progressionDefs.Count; ++i)
            {
                EquipmentProgressionDefinition progDef = equipmentRulesModel.progressionDefs[i];
                if(progDef.id.Equals(progressionId))
                {
                    return progDef;
                }
            }

            Debug.LogError("Can't find equipment progression definition " + progressionId);
            // Returning null might cause problems, so revert to the default
            if (progressionId != equipmentRulesModel.defaultProgressionDefID)
            {
                // Retries once with the default ID. That call cannot recurse again, because its ID
                // then equals the default, so a missing default yields null after two logged
                // errors.
                return GetEquipmentProgression(equipmentRulesModel.defaultProgressionDefID);
            }

            return null;
        }

        /// <summary>
        /// Upper bound of boosts for a character level: every level below the highest allowed one
        /// counts in full, upgrade boosts included, and from the highest allowed level only the
        /// items whose requiredLevel the character meets are added, without that level's upgrade
        /// boosts. Example: allowed level 2 gives upgrade entry 0, all of set 0 and the qualifying
        /// items of set 1.
        /// </summary>
        public Dictionary<SkillAction.Stats, float> GetMaximumBoostsForCharacterLevel(string progressionId, int characterLevel)
        {
            // Get max equipment level the character can wear
            int maxEquipmentLevel = GetMaxAllowedEquipmentLevelForCharLevel(characterLevel, progressionId);

            // Boosts so far
            Dictionary<SkillAction.Stats, float> bestPossibleBoosts = GetAllBoostsFromPreviousEquipmentLevels(progressionId, maxEquipmentLevel);

            // Now add on the boosts from the max equipment level they can wear
            EquipmentProgressionDefinition progressionDef = GetEquipmentProgression(progressionId);
            // The top level is added when it is within the set count, including when the
            // character can wear every level.
            if (maxEquipmentLevel > 0 && maxEquipmentLevel <= progressionDef.setsPerLevel.Count)
            {
                // maxEquipmentLevel is 0 only when the progression has no sets, and then this
                // block is skipped.
                int index = maxEquipmentLevel - 1; // Zero-index
                List<string> equipmentOfLevel = progressionDef.setsPerLevel[index];
                for (int i = 0; i < equipmentOfLevel.Count; i++)
                {
                    // Definitions are used here without a null check, so every ID in this set must
                    // resolve; stat names go through the indexer and must be known enum names.
                    EquipmentDefinition eqDef = GetEquipmentDefinition(equipmentOfLevel[i]);

                    if (characterLevel >= eqDef.requiredLevel)
                    {
                        if (eqDef.boosts != null)
                        {
                            for (int j = 0; j < eqDef.boosts.Count; j++)
                            {
                                StatBoostDefinition statBoostDef = eqDef.boosts[j];
                                SkillAction.Stats stat = stringToEnumDictionary[statBoostDef.stat];

                                // A stat already present from lower levels is summed with this
                                // item's boost rather than replaced.
                                if (bestPossibleBoosts.ContainsKey(stat))
                                {
                                    bestPossibleBoosts[stat] += (float)statBoostDef.boost;
                                }
                                else
                                {
                                    bestPossibleBoosts.Add(stat, (float)statBoostDef.boost);
                                }
                            }
                        }
                    }
                }
            }

            return bestPossibleBoosts;
        }

        /// <summary>
        /// Adds up, for each level 1..equipmentLevel-1, that level's upgrade boosts plus every item
        /// in that level's set: with equipmentLevel 3, entries 0 and 1 are each added once.
        /// </summary>
        public Dictionary<SkillAction.Stats, float> GetAllBoostsFromPreviousEquipmentLevels(string progressionId, int equipmentLevel)
        {
            // equipmentLevel is 1-based and only levels strictly below it count, so level 1 or
            // less returns an empty map; in that case the loop body never runs, even when epd is
            // null.
            EquipmentProgressionDefinition epd = GetEquipmentProgression(progressionId);
            if (epd == null)
            {
                Debug.LogError("Failed to find progressionID:" + progressionId);
            }
            Dictionary<SkillAction.Stats, float> bestPossibleBoosts = new Dictionary<SkillAction.Stats, float>();

            // Get boosts from previous equipment sets, up to but not including equipmentLevel
            for (int eqSetIndex = 1; eqSetIndex < equipmentLevel; eqSetIndex++)
            {
                // non-indexed equipLevel boosts are always 1 lower than indexed equipmentLevel
                int boostLevel = eqSetIndex - 1;
                if (epd.equipmentLevelUpgradeBoosts == null) Debug.LogError("Failed to find epd.equipmentLevelUpgradeBoosts:" + epd.id);
                // Scans for the entry whose index equals boostLevel, which matches indexing it
                // directly; when the list is shorter, no upgrade boost is added for this level.
                for(int i=0; i < epd.equipmentLevelUpgradeBoosts.Count; i++)
                {
                    if(i == boostLevel)
                    {
                        // Loop over all upgrade boosts for this level and
                        // add to the final result
                        foreach(StatBoostDefinition eqLevelBoostDef in epd.equipmentLevelUpgradeBoosts[i])
                        {
                            SkillAction.Stats stat = stringToEnumDictionary[eqLevelBoostDef.stat];
                            if (bestPossibleBoosts.ContainsKey(stat))
                            {
                                bestPossibleBoosts[stat] += (float)eqLevelBoostDef.boost;
                            }
                            else
                            {
                                bestPossibleBoosts.Add(stat, (float)eqLevelBoostDef.boost);
                            }
                        }

                    }
                }
                // non-indexed eqSetIndex is 1 higher than index version
                if (boostLevel < epd.setsPerLevel.Count)
                {
                    // Get boosts from previous equipment in each set
                    List<string> equipmentOfLevel = epd.setsPerLevel[boostLevel];
                    // Every item of a lower set counts in full whatever its requiredLevel, unlike
                    // the top-level pass in GetMaximumBoostsForCharacterLevel; sets past the end
                    // add nothing, so a level above the set count totals every set.
                    for (int i = 0; i < equipmentOfLevel.Count; i++)
                    {
                        EquipmentDefinition eqDef = GetEquipmentDefinition(equipmentOfLevel[i]);
                        if (eqDef != null)
                        {
                            if (eqDef.boosts != null)
                            {
                                for (int j = 0; j < eqDef.boosts.Count; j++)
                                {
                                    StatBoostDefinition statBoostDef = eqDef.boosts[j];
                                    SkillAction.Stats stat = stringToEnumDictionary[statBoostDef.stat];

                                    if (bestPossibleBoosts.ContainsKey(stat))
                                    {
                                        bestPossibleBoosts[stat] += (float)statBoostDef.boost;
                                    }
                                    else
                                    {
                                        bestPossibleBoosts.Add(stat, (float)statBoostDef.boost);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // A missing definition is logged and adds nothing.
                            Debug.LogError("Failed to find Equipment Definition " + equipmentOfLevel[i]);
                        }
                    }
                }
            }

            return bestPossibleBoosts;
        }

        /// <summary>
        /// Total stat bonuses for a card: everything from levels below cardInfo.equipmentLevel,
        /// plus the boosts of items whose slot flag is set at the card's own level.
        /// </summary>
        public Dictionary<SkillAction.Stats, float> GetStatModifersFromEquipment(CardInfo cardInfo, string progressionId)
        {
            Dictionary<SkillAction.Stats, float> statModifiers = new Dictionary<SkillAction.Stats, float>();

            // Get starting boosts from currently determined 'chosen' equipment level
            EquipmentProgressionDefinition epd = GetEquipmentProgression(progressionId);

            // get boosts from previous equipment sets, up to but not including equipmentLevel
            Dictionary<SkillAction.Stats, float> boosts = GetAllBoostsFromPreviousEquipmentLevels(progressionId, cardInfo.equipmentLevel);

            // Starts from the lower-level totals; equipped items below then add to matching stats.
            foreach (KeyValuePair<SkillAction.Stats, float> kvp in boosts)
            {
                statModifiers.Add(kvp.Key, kvp.Value);
            }

            // Now look at currently equipped items
            if (cardInfo.equipmentAtSlots != null && cardInfo.equipmentAtSlots.Count > 0)
            {
                // Zero-based
                int index = cardInfo.equipmentLevel - 1;
                // Whenever any slot flags exist, equipmentLevel must be between 1 and the set
                // count; outside that range the list indexer throws ArgumentOutOfRangeException.
                List<string> equipment = epd.setsPerLevel[index];
                // A slot list whose length differs from the level's set is logged and ignored,
                // leaving only the lower-level totals.
                if (cardInfo.equipmentAtSlots.Count != equipment.Count)
                {
                    Debug.LogError("Number of slots and number of slot definitions differ!");
                }
                else
                {
                    for(int i=0; i < equipment.Count; ++i)
                    {
                        // Is there anything equipped in this slot?
                        if (cardInfo.equipmentAtSlots[i])
                        {
                            // Slot i pairs with item i of the set. Example: level 2 with flags
                            // [true, false] adds only the boosts of setsPerLevel[1][0].
                            EquipmentDefinition eqDef = GetEquipmentDefinition(equipment[i]);
                            if (eqDef.boosts != null)
                            {
                                for (int j = 0; j < eqDef.boosts.Count; j++)
                                {
                                    StatBoostDefinition compBoost = eqDef.boosts[j];
                                    SkillAction.Stats stat = stringToEnumDictionary[compBoost.stat];

                                    if (statModifiers.ContainsKey(stat))
                                    {
                                        statModifiers[stat] += (float)compBoost.boost;
                                    }
                                    else
                                    {
                                        statModifiers.Add(stat, (float)compBoost.boost);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return statModifiers;
        }

        public List<StatBoostDefinition> GetStatBoostsForEquipmentLevel(string progressionDefId, int equipmentLevel)
        {
            EquipmentProgressionDefinition epd = GetEquipmentProgression(progressionDefId);

            // Returns the model's own upgrade-boost list at index equipmentLevel-1, so changes to
            // it alter the loaded rules; an out-of-range level gives a fresh empty list instead.
            for (int i = 0; i < epd.equipmentLevelUpgradeBoosts.Count; i++ )
            {
                int index = equipmentLevel - 1;
                if (i == index)
                {
                    return epd.equipmentLevelUpgradeBoosts[i];
                }
            }

            return new List<StatBoostDefinition>(); // return empty list rather than null
        }
    }
}
