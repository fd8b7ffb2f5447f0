/*
 * Fills a mission detail screen with the enemies the player will face, the rewards the mission can
 * drop and an element set panel, all driven by the parameter object given to Populate. A campaign
 * mission shows its flattened wave enemies and its rewards. With no mission but a PvP enemy list,
 * only the enemy section is shown and the rewards panel is hidden. Thumbnails come from two
 * GameObjectPools that are created on first use and recycled at the start of each repopulation, so
 * Populate can be called again for another mission. Reward entries are first ordered by
 * AddLootItemsToOrderedEntries, and then each distinct item name other than "None" gets one
 * thumbnail.
 */
using System.Collections.Generic;
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.monocle.combat;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using TMPro;

namespace jalvabex.prirovex.monocle
{
    /// <summary>
    /// Every protected method reads its services from p, so Populate must run before any of them.
    /// </summary>
    public class MissionDetailsOrg : MonoBehaviour, IViewOrganizer
    {

        /// <summary>
        /// Parent for enemy thumbnails taken from enemyItemPool; each thumbnail is moved to the
        /// end, so display order follows the enemy list.
        /// </summary>
        [SerializeField]
        Transform enemiesItemsContainer;
        /// <summary>
        /// Parent for reward thumbnails; shard rewards are reparented here from the enemy pool as
        /// well.
        /// </summary>
        [SerializeField]
        Transform rewardsItemsContainer;

        /// <summary>
        /// Turned on for both mission and PvP views.
        /// </summary>
        [SerializeField]
        Transform enemiesItemsPanel;
        /// <summary>
        /// Turned on for missions and off for PvP.
        /// </summary>
        [SerializeField]
        Transform rewardsItemsPanel;

        /// <summary>
        /// Optional; every use is null-checked, so a screen can leave it unassigned.
        /// </summary>
        [SerializeField]
        ElementItemOrg elementsPanel;

        /// <summary>
        /// Popped as CharacterCarouselItem, both for enemies and for shard rewards.
        /// </summary>
        [SerializeField]
        GameObject enemyPrefab;
        /// <summary>
        /// Popped as EquipmentThumbnailOrg for non-shard rewards.
        /// </summary>
        [SerializeField]
        GameObject rewardsPrefab;


        /// <summary>
        /// Stays null until the first PopulateEnemiesGeneric call; PopulateRewardsSection also pops
        /// from it, which works because Populate fills enemies before rewards.
        /// </summary>
        protected GameObjectPool enemyItemPool;
        protected GameObjectPool rewardItemPool;

        protected MissionDetailsOrgParams p;

        /// <summary>
        /// Rebuilt on every rewards pass: first-time entries come before regular ones, and shards
        /// come first within each call.
        /// </summary>
        protected List<LootTableEntryInfo> orderedEntriesList = new List<LootTableEntryInfo>();
        /// <summary>
        /// Collects the entries passed with firstTimeReward true; it is cleared together with
        /// orderedEntriesList.
        /// </summary>
        protected List<LootTableEntryInfo> firstTimeRewardsList = new List<LootTableEntryInfo>();

        /// <summary>
        /// Last icon looked up by CreateCharacterThumbnail; a null value means no thumbnail is
        /// created for that card.
        /// </summary>
        protected Sprite sprite;

        /// <summary>
        /// Item names already shown in the current rewards pass, so a name that appears in both
        /// loot lists gets only one thumbnail.
        /// </summary>
        protected List<string> usedItemsList = new List<string>();

        /// <summary>
        /// Runs before any pool exists and removes whatever children the containers hold in the
        /// scene, so they start empty.
        /// </summary>
        void Awake()
        {
            if (enemyItemPool == null)
            {
                foreach (Transform child in enemiesItemsContainer)
                {
                    GameObject.Destroy(child.gameObject);
                }
            }
            if (rewardItemPool == null)
            {
                foreach (Transform child in rewardsItemsContainer)
                {
                    GameObject.Destroy(child.gameObject);
                }
            }

        }

        /// <summary>
        /// If both a mission and PvP enemies are set, the mission wins. If neither is set, both
        /// panels keep their previous active state.
        /// </summary>
        public void Populate(IViewOrganizerParameter parameters)
        {
            p = (MissionDetailsOrgParams)parameters;
            Debug.Log(p.pvpEnemies + " " + p.currentMissionInfo);
            if (p != null)
            {
                if (p.currentMissionInfo != null)
                {
                    enemiesItemsPanel.gameObject.SetActive(true);
                    // Enemies are filled before rewards so that enemyItemPool exists when shard
                    // rewards pop from it.
                    PopulateEnemiesSection(p.currentMissionInfo);

                    rewardsItemsPanel.gameObject.SetActive(true);
                    PopulateRewardsSection(p.currentMissionInfo);
                }
                else if (p.pvpEnemies != null)
                {
                    enemiesItemsPanel.gameObject.SetActive(true);
                    rewardsItemsPanel.gameObject.SetActive(false);
                    PopulatePVPEnemiesSection(p.pvpEnemies);
                }
                if (elementsPanel != null)
                {
                    elementsPanel.gameObject.SetActive(true);
                }
                // Runs in every branch; it only fills the panel when setName matches a known set
                // that has tags.
                PopulateElementSection(p.setName);
            }
        }

        /// <summary>
        /// Sums the equipment-inclusive rating of each card, using a temporary CardStateInfo whose
        /// level is derived from XP. For example, cards rated 1200 and 650 give "1,850" in a
        /// culture that groups with commas; an empty list gives "0".
        /// </summary>
        protected string GetEnemySquadPower(List<CardInfo> l)
        {
            int r = 0;
            for (int i = 0; i < l.Count; i++)
            {
                CardInfo ci = l[i];
                CardStateInfo csi = new CardStateInfo();
                CardDefinitionInfo cdi = p.cardDefinitionService.GetCardDefinition(ci.cardID);
                Dictionary<SkillAction.Stats, float> statMods = p.equipmentRulesService.GetStatModifersFromEquipment(ci, cdi.equipmentProgressionDefID);
                csi.PopulateFromCardInfo(ci, cdi, p.cardRulesService.GetLevelForXP(ci.xp), statMods);
                r += csi.GetRatingWithEquipment();
            }
            return r.ToString("N0");
        }

        /// <summary>
        /// Leaves the panel untouched unless setName is listed by the set service and its
        /// definition has at least one tag.
        /// </summary>
        protected void PopulateElementSection(string setName)
        {
            if (elementsPanel != null)
            {
                List<string> sets = p.setRulesService.GetSetNames();
                if (sets != null && sets.Contains(setName))
                {
                    SetDefinition setDef = p.setRulesService.GetSetDefinition(sets[sets.IndexOf(setName)]);
                    if (setDef != null && setDef.tags != null && setDef.tags.Count > 0)
                    {
                        ElementItemOrgParams params1 = new ElementItemOrgParams();
                        params1.assetsMgtService = p.assetsMgtService;
                        params1.setDefinitionId = setName;
                        params1.setRulesService = p.setRulesService;
                        // Call-to-action clicks on the element panel are routed back to
                        // OnElementDetails.
                        params1.OnCTA = OnElementDetails;
                        params1.assetsMgtService = p.assetsMgtService;
                        elementsPanel.Populate(params1);
                    }
                }
            }
        }
        /// <summary>
        /// Flattens all waves into one list. enemyTally counts every entry, duplicates included,
        /// and is used to size the pool: waves of 3 and 2 enemies give a tally of 5 with 2 waves.
        /// </summary>
        protected void PopulateEnemiesSection(MissionDefinitionInfo mdi)
        {
            List<MissionDetailsOrgCardInfo> localEnemies = new List<MissionDetailsOrgCardInfo>();

            int enemiesPerWaveCount = mdi.enemiesPerWave.Count;
            int enemyTally = 0;
            for (int i = 0; i < enemiesPerWaveCount; i++)
            {
                enemyTally += mdi.enemiesPerWave[i].Count;
                for (int j = 0; j < mdi.enemiesPerWave[i].Count; j++)
                {
                    MissionEnemyInfo currEnemy = mdi.enemiesPerWave[i][j];
                    MissionDetailsOrgCardInfo info = new MissionDetailsOrgCardInfo();
                    CardDefinitionInfo cardDefInfo = p.cardDefinitionService.GetCardDefinition(mdi.enemiesPerWave[i][j].cardDefinitionID);
                    info.cardID = currEnemy.cardDefinitionID;
                    info.cardLevel = currEnemy.cardLevel;
                    // Uses the highest equipment level allowed for the enemy's card level under
                    // its card's equipment progression.
                    info.cardEquipmentLevel = p.equipmentRulesService.GetMaxAllowedEquipmentLevelForCharLevel(mdi.enemiesPerWave[i][j].cardLevel, cardDefInfo.equipmentProgressionDefID);
                    info.cardEvoLevel = currEnemy.evoLevel;
                    info.enemyTypeString = currEnemy.enemyType;
                    localEnemies.Add(info);
                }
            }

            PopulateEnemiesGeneric(localEnemies, enemyTally, enemiesPerWaveCount);
        }

        /// <summary>
        /// PvP cards store XP, so the level is derived from it, while the equipment level is taken
        /// as stored; wavesCount falls back to its default of 1.
        /// </summary>
        protected void PopulatePVPEnemiesSection(List<CardInfo> pvpEnemies)
        {
            List<MissionDetailsOrgCardInfo> localEnemies = new List<MissionDetailsOrgCardInfo>();

            for (int j = 0; j < pvpEnemies.Count; j++)
            {
                MissionDetailsOrgCardInfo info = new MissionDetailsOrgCardInfo();
                info.cardID = pvpEnemies[j].cardID;
                info.cardLevel = p.cardRulesService.GetLevelForXP(pvpEnemies[j].xp);
                info.cardEquipmentLevel = pvpEnemies[j].equipmentLevel;
                info.cardEvoLevel = pvpEnemies[j].evoLevel;
                info.enemyTypeString = string.Empty;
                localEnemies.Add(info);
            }

            PopulateEnemiesGeneric(localEnemies, pvpEnemies.Count);
        }

        /// <summary>
        /// An unknown card ID logs an error and adds nothing. A card with no icon is skipped
        /// without a log.
        /// </summary>
        protected void CreateCharacterThumbnail(string cardID, int cardLevel, int equipmentLevel, int evoLevel, string enemyTypeString)
        {
            CardDefinitionInfo cardDatat = p.cardDefinitionService.GetCardDefinition(cardID);
            if (cardDatat == null)
            {
                Debug.LogError("Campaign Error: Failed to find enemy card ID " + cardID + " in card definitions");
                return;
            }

            sprite = p.assetsMgtService.GetIcon(cardDatat.cardDefinitionID);

            if (sprite != null)
            {
                CharacterCarouselItem item = enemyItemPool.Pop<CharacterCarouselItem>(true);
                item.transform.SetParent(enemiesItemsContainer);
                item.transform.SetAsLastSibling();

                CardStateInfo csi = new CardStateInfo();
                csi.Populate(cardDatat, 0, cardLevel, evoLevel, equipmentLevel, p.equipmentRulesService.GetMaximumBoostsForCharacterLevel(cardDatat.equipmentProgressionDefID, cardLevel), enemyTypeString);
                item.SetCardStateInfo(p.assetsMgtService, p.cardRulesService, p.equipmentRulesService, cardDatat, csi, 0, false, false, false);

                // Pooled items are reused, so earlier listeners must go or one click would fire
                // callbacks from previous populations.
                item.button.onClick.RemoveAllListeners();
                // The lambda captures this call's csi, so each thumbnail reports its own enemy
                // state.
                item.button.onClick.AddListener(() => p.onCardThumbnailDetailsCallback(csi));
            }
        }


        /// <summary>
        /// The pool is created with room for the larger of the tally and 8 (a tally of 5 gives 8, a
        /// tally of 12 gives 12). It is expanded by the shortfall when a later mission needs more,
        /// for example 3 more when Count is 8 and the tally is 11. Only the first entry of each
        /// card ID is shown, so a card that appears in several waves, even at different levels,
        /// shows once with its first entry's stats.
        /// </summary>
        protected void PopulateEnemiesGeneric(List<MissionDetailsOrgCardInfo> enemies, int enemyTally, int wavesCount = 1)
        {
            if (enemyItemPool != null)
            {
                enemyItemPool.Recycle();
            }

            List<string> existingIDList = new List<string>();
            if (enemyItemPool == null)
            {
                int max = System.Math.Max(enemyTally, 8);
                enemyItemPool = new GameObjectPool(enemyPrefab.gameObject, max, enemiesItemsContainer);
            }
            if (enemyItemPool.Count < enemyTally)
            {
                int excessCount = System.Math.Abs(enemyTally - enemyItemPool.Count);
                enemyItemPool.Expand(excessCount);
            }

            for (int i = 0; i < enemies.Count; i++)
            {
                string cID = enemies[i].cardID;
                if (!existingIDList.Contains(cID))
                {
                    existingIDList.Add(cID);
                    CreateCharacterThumbnail(cID, enemies[i].cardLevel, enemies[i].cardEquipmentLevel, enemies[i].cardEvoLevel, enemies[i].enemyTypeString);
                }
            }
        }

        /// <summary>
        /// Recycling comes before the loot table check, so earlier reward thumbnails are reclaimed
        /// even when this mission has no loot table.
        /// </summary>
        protected void PopulateRewardsSection(MissionDefinitionInfo mdi)
        {
            if (rewardItemPool != null)
            {
                rewardItemPool.Recycle();
            }
            if (mdi.rewardsLootTable == null)
            {
                return;
            }
            int rewardItemCount = 0;
            //rewards lootlist
            orderedEntriesList.Clear();
            firstTimeRewardsList.Clear();
            //if mission is not completed, add it's the first time rewards to the list
            if (!p.playerService.HasCompletedMission(mdi.id))
            {
                // First-time loot is listed only while the mission is uncompleted, and before the
                // regular rewards, so it is shown first.
                AddLootItemsToOrderedEntries(p.campaignService.GetFirstTimeLootEntriesForMission(mdi.id), true);
            }
            AddLootItemsToOrderedEntries(p.campaignService.GetRewardLootEntriesForMission(mdi.id), false);
            if (rewardItemPool == null)
            {
                rewardItemPool = new GameObjectPool(rewardsPrefab.gameObject, 16, rewardsItemsContainer);
            }
            // Min and max amounts are keyed by item name; non-shard entries look up their range
            // here.
            Dictionary<string, MinMaxAmounts> minMaxValues = p.lootService.GetMinAndMaxAmounts(orderedEntriesList);
            usedItemsList.Clear();
            for (int i = 0; i < orderedEntriesList.Count; i++)
            {
                LootTableEntryInfo entryInfo = orderedEntriesList[i];
                if (!entryInfo.itemName.Equals("None") && !usedItemsList.Contains(entryInfo.itemName))
                {
                    LootTableEntryInfo entry = orderedEntriesList[i];
                    if (!entry.itemName.Equals("None"))
                    {
                        // Shard rewards appear as the shard's character thumbnail and show that
                        // entry's own quantity instead of a min–max range.
                        if (MonocleGameConstants.ItemIsShard(entry.itemName))
                        {
                            string cardId = MonocleGameConstants.GetCardIdFromShardItemName(entry.itemName);
                            CardDefinitionInfo cdi = p.cardDefinitionService.GetCardDefinition(cardId);
                            CharacterCarouselItem item = enemyItemPool.Pop<CharacterCarouselItem>(true);
                            item.transform.SetParent(rewardsItemsContainer);
                            item.transform.SetAsLastSibling();
                            CardStateInfo csi = new CardStateInfo();
                            item.SetCardStateInfo(p.assetsMgtService, p.cardRulesService, p.equipmentRulesService, cdi, csi, 0, true, false, true);
                            item.SetDetailText(entry.itemQuantity.ToString());
                            item.button.onClick.RemoveAllListeners();
                            item.button.onClick.AddListener(() => p.onItemThumbnailDetailsCallback(entry.itemName));
                        }
                        else
                        {

                            MinMaxAmounts minMaxVal = minMaxValues[entryInfo.itemName];

                            EquipmentThumbnailOrg item = rewardItemPool.Pop<EquipmentThumbnailOrg>(true);
                            item.transform.SetAsLastSibling();
                            rewardItemCount++;
                            MonocleAssetInfo assetInfo;
                            Sprite itemSprite = p.assetsMgtService.GetIcon(entry.itemName, out assetInfo);
                            if (item.thumbImg != null && itemSprite != null)
                            {
                                item.thumbImg.sprite = itemSprite;
                            }

                            item.firstTimeBadge.gameObject.SetActive(false);
                            if (item.equipmentNeededBadge != null)
                            {
                                item.equipmentNeededBadge.gameObject.SetActive(p.playerService.DoesPlayerNeedEquipment(entry.itemName));
                            }
                            string min = MonocleGameConstants.FormatLargeNumberWithUnits(minMaxVal.minAmount);
                            // Shows "min" when both bounds are equal and "min-max" otherwise, each
                            // scaled with units by FormatLargeNumberWithUnits.
                            if (minMaxVal.minAmount != minMaxVal.maxAmount)
                            {
                                min = MonocleGameConstants.FormatLargeNumberWithUnits(minMaxVal.minAmount) + "-" + MonocleGameConstants.FormatLargeNumberWithUnits(minMaxVal.maxAmount);
                            }
                            item.badgeTxt.text = min;
                            // The overlay follows the asset's isShard flag from the icon lookup,
                            // not the ItemIsShard check.
                            item.shardOverlayImage.enabled = assetInfo.isShard;
                            item.button.onClick.RemoveAllListeners();
                            item.button.onClick.AddListener(() => p.onItemThumbnailDetailsCallback(entry.itemName));
                        }
                    }

                    // Recorded even for shards, so a later entry with the same name is skipped
                    // whichever branch handled it.
                    usedItemsList.Add(entryInfo.itemName);
                }
            }
        }

        /// <summary>
        /// Appends to the shared orderedEntriesList. Calling it first for first-time loot and then
        /// for regular loot gives this order: first-time shards, other first-time entries, regular
        /// shards, other regular entries.
        /// </summary>
        public void AddLootItemsToOrderedEntries(List<LootTableEntryInfo> entriesList, bool firstTimeReward)
        {
            //add in shards first because all other stuff appears above them in the UI
            //could be done more efficiently if i were to pre-screen the loot list, but this should not be a frequently called method, so won't bother
            for (int i = 0; i < entriesList.Count; i++)
            {
                LootTableEntryInfo entryInfo = entriesList[i];
                if (MonocleGameConstants.ItemIsShard(entryInfo.itemName))
                {
                    orderedEntriesList.Add(entryInfo);
                }
                if (firstTimeReward)
                {
                    firstTimeRewardsList.Add(entryInfo);
                }
            }

            // The Contains check skips the shards already added by the first loop.
            for (int i = 0; i < entriesList.Count; i++)
            {
                LootTableEntryInfo entryInfo = entriesList[i];
                if (!orderedEntriesList.Contains(entryInfo))
                {
                    orderedEntriesList.Add(entryInfo);
                }
                if (firstTimeReward)
                {
                    firstTimeRewardsList.Add(entryInfo);
                }
            }
        }

        protected void OnElementDetails(SetDefinition sd)
        {
        }
    }
}
