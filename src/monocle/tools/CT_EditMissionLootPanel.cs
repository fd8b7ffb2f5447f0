/*
 * Edits a mission's two loot tables: first-time rewards and repeatable rewards. Each table holds
 * groups, and each group is a list of loot entries. Show builds the item-name options, then
 * creates one grouped-list row per group, first-time groups before regular ones, each tinted with
 * its own color. The add buttons create a table if it is null and append a group holding one
 * "None" entry. The removal handlers drop the row's group from its table by reference. The
 * isInteractable flag given to Show enables or disables the add buttons and is also passed to
 * every row.
 */
using System;
using jalvabex.prirovex.monocle.server.Requests;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle.tools
{
    public class CT_EditMissionLootPanel : MonoBehaviour
    {
        [SerializeField]
        TextMeshProUGUI lootPanelLabel;

        [SerializeField]
        CT_GroupedListOrg missionLootListPrefab;

        [SerializeField]
        ScrollRect scrollView;
        [SerializeField]
        Transform contentParent;

        [SerializeField]
        Button addLootGroupButton;
        [SerializeField]
        Button addFirstTimeLootGroupButton;

        /// <summary>
        /// The mission whose loot tables are edited; the add and remove handlers assume Show has
        /// set it.
        /// </summary>
        MissionDefinitionInfo missionDefinitionInfo;


        [SerializeField]
        Color firstTimeLootColor = Color.yellow;
        [SerializeField]
        Color lootColor = Color.green;

        bool initialized = false;

        /// <summary>
        /// Stored so groups added later get the same interactable state as those created in Show.
        /// </summary>
        bool isInteractable = true;

        /// <summary>
        /// Item names shared by every loot row; refilled on each Show, so items added to the
        /// services appear when the panel is reopened.
        /// </summary>
        List<string> itemOptions = new List<string>();

        public void Show(CT_EditCampaignView parent, MissionDefinitionInfo mdi, bool isInteractableIn)
        {
            isInteractable = isInteractableIn;
            gameObject.SetActive(true);
            initialized = false;
            missionDefinitionInfo = mdi;

            addLootGroupButton.interactable = isInteractable;
            addFirstTimeLootGroupButton.interactable = isInteractable;

            // The label shows the mission id followed by its localized name in parentheses.
            lootPanelLabel.text = "Mission Loot Table: " + mdi.id + "(" + LocalizationManager.GetInstance().GetString(CampaignsService.GetLocKeyForMission(mdi)) + ")";

            itemOptions.Clear();
            // "None" comes first and is also the item name given to entries in newly added groups.
            itemOptions.Add("None");
            itemOptions.Add("XP");
            itemOptions.Add("Gold");
            itemOptions.Add("Gem");
            itemOptions.Add("AllyPoint");
            itemOptions.Add("PvPPoint");
            itemOptions.Add("SimTicket");

            // Adds the names for skill items 1 to 4 and training items 0 to 6.
            itemOptions.Add(MonocleGameConstants.GetSkillItemName(1));
            itemOptions.Add(MonocleGameConstants.GetSkillItemName(2));
            itemOptions.Add(MonocleGameConstants.GetSkillItemName(3));
            itemOptions.Add(MonocleGameConstants.GetSkillItemName(4));
            itemOptions.Add(MonocleGameConstants.GetTrainingItemName(0));
            itemOptions.Add(MonocleGameConstants.GetTrainingItemName(1));
            itemOptions.Add(MonocleGameConstants.GetTrainingItemName(2));
            itemOptions.Add(MonocleGameConstants.GetTrainingItemName(3));
            itemOptions.Add(MonocleGameConstants.GetTrainingItemName(4));
            itemOptions.Add(MonocleGameConstants.GetTrainingItemName(5));
            itemOptions.Add(MonocleGameConstants.GetTrainingItemName(6));
            
            for (int i = 0; i < parent.equipmentRulesService.GetNumEquipmentDefinitions(); i++)
            {
                EquipmentDefinition ed = parent.equipmentRulesService.GetEquipmentDefinition(i);
                
                // Only equipment with a null or empty recipe cost list gets a currency option.
                if(ed.recipeCosts == null || ed.recipeCosts.Count == 0)
                    itemOptions.Add(MonocleGameConstants.GetEquipmentCurrencyName(ed.id));
            }       
            foreach (var item in parent.cardDefinitionService.GetCardDefinitionsIncludingNonPlayable())
            {
                itemOptions.Add(MonocleGameConstants.GetShardItemName(item.cardDefinitionID));
            }
            

            // Destroy waits until the end of the frame, so the child indices stay valid during
            // this loop.
            for (int i = 0; i < contentParent.transform.childCount; i++)
            {
                Destroy(contentParent.transform.GetChild(i).gameObject);
            }

#region firstTime
            // First-time groups are created first, so they take the first sibling positions, which
            // OnAddFirstTimeLootGroupButton relies on.
            if (missionDefinitionInfo.firstTimeRewardsLootTable != null)
            {

                for (int i = 0; i < missionDefinitionInfo.firstTimeRewardsLootTable.entries.Count; i++)
                {
                    CT_GroupedListOrg newGroup = Instantiate(missionLootListPrefab, contentParent);
                    newGroup.transform.localScale = Vector3.one;

                    // The group's own entry list goes to the row; the removal handlers later find
                    // it in the table by this reference.
                    List<LootTableEntryInfo> waveEnemies = missionDefinitionInfo.firstTimeRewardsLootTable.entries[i];

                    newGroup.PopulateForLoot("First Time Loot Group", itemOptions, waveEnemies, OnFirstTimeLootGroupRemoved, firstTimeLootColor, isInteractable);
                }
            }
#endregion
#region loot
            if (missionDefinitionInfo.rewardsLootTable != null)
            {

                for (int i = 0; i < missionDefinitionInfo.rewardsLootTable.entries.Count; i++)
                {
                    CT_GroupedListOrg newGroup = Instantiate(missionLootListPrefab, contentParent);
                    newGroup.transform.localScale = Vector3.one;

                    List<LootTableEntryInfo> waveEnemies = missionDefinitionInfo.rewardsLootTable.entries[i];

                    newGroup.PopulateForLoot("Loot Group", itemOptions, waveEnemies, OnLootGroupRemoved, lootColor, isInteractable);
                }
            }

#endregion

            scrollView.verticalNormalizedPosition = 1;

            initialized = true;
        }

        public void OnFirstTimeLootGroupRemoved(CT_GroupedListOrg waveRemoved)
        {
            missionDefinitionInfo.firstTimeRewardsLootTable.entries.Remove(waveRemoved.currentLootEntryInfoList);
            // A first-time table emptied this way becomes null, and the next added first-time
            // group creates a new table.
            if (missionDefinitionInfo.firstTimeRewardsLootTable.entries.Count <= 0)
            {
                missionDefinitionInfo.firstTimeRewardsLootTable = null;
            }
            Destroy(waveRemoved.gameObject);
        }

        public void OnLootGroupRemoved(CT_GroupedListOrg waveRemoved)
        {
            // Unlike the first-time table, the regular table is kept even when its last group is
            // removed.
            missionDefinitionInfo.rewardsLootTable.entries.Remove(waveRemoved.currentLootEntryInfoList);
            Destroy(waveRemoved.gameObject);
        }

        public void OnAnyValueChanged()
        {
            if (!initialized)
            {
                return;
            }
        }

        public void OnAddFirstTimeLootGroupButton()
        {
            if (missionDefinitionInfo.firstTimeRewardsLootTable == null)
            {
                // A new table starts with an empty group list, ready for the group appended below.
                missionDefinitionInfo.firstTimeRewardsLootTable = new LootTableInfo() { entries = new List<List<LootTableEntryInfo>>() };
            }

            CT_GroupedListOrg newGroup = Instantiate(missionLootListPrefab, contentParent);
            newGroup.transform.localScale = Vector3.one;
            // The sibling index equals the number of first-time groups before this one is added,
            // so the row appears after the existing first-time rows and before the regular ones;
            // with two first-time groups it goes to index 2.
            newGroup.transform.SetSiblingIndex(missionDefinitionInfo.firstTimeRewardsLootTable.entries.Count);

            List<LootTableEntryInfo> itemOption = new List<LootTableEntryInfo>();

            // New groups start with one "None" entry with quantity 1 and weight 1.
            LootTableEntryInfo newWatchedRule = new LootTableEntryInfo() { itemName = "None", itemQuantity = 1, weight = 1 };
            itemOption.Add(newWatchedRule);

            missionDefinitionInfo.firstTimeRewardsLootTable.entries.Add(itemOption);

            newGroup.PopulateForLoot("First Time Loot Group", itemOptions, itemOption, OnFirstTimeLootGroupRemoved, firstTimeLootColor, isInteractable);
        }

        public void OnAddLootGroupButton()
        {
            if (missionDefinitionInfo.rewardsLootTable == null)
            {
                missionDefinitionInfo.rewardsLootTable = new LootTableInfo() { entries = new List<List<LootTableEntryInfo>>() };
            }

            CT_GroupedListOrg newGroup = Instantiate(missionLootListPrefab, contentParent);
            newGroup.transform.localScale = Vector3.one;

            List<LootTableEntryInfo> itemOption = new List<LootTableEntryInfo>();

            LootTableEntryInfo newWatchedRule = new LootTableEntryInfo() { itemName = "None", itemQuantity = 1, weight = 1 };
            itemOption.Add(newWatchedRule);

            missionDefinitionInfo.rewardsLootTable.entries.Add(itemOption);

            // The label is numbered by the group count after adding, so the third group is "Loot
            // Group 3", while Show labels every regular group "Loot Group".
            newGroup.PopulateForLoot("Loot Group " + missionDefinitionInfo.rewardsLootTable.entries.Count, itemOptions, itemOption, OnLootGroupRemoved, lootColor, isInteractable);
            // Invoke finds ScrollToBottom by its name, so that method name must stay in step with
            // this string.
            Invoke("ScrollToBottom", 0.1f);
        }

        private void ScrollToBottom()
        {
            scrollView.verticalNormalizedPosition = 0;
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void OnOKButton()
        {
            Hide();
        }
    }
}
