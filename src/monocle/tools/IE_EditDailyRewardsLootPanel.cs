/*
 * A Unity panel for viewing and editing a loot table made of groups of weighted item entries. Show
 * builds the item-name options, removes old rows, then creates one grouped-list row per group in
 * lootTableInfo.entries, giving each row the table's own list object and not a copy. Adding or
 * removing a group changes both lootTableInfo.entries and the row objects. Show must run before
 * the add button is used, because it sets lootTableInfo and fills itemOptions.
 */
using System.Collections.Generic;
using jalvabex.prirovex.monocle.server.Requests;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace jalvabex.prirovex.monocle.tools{
	public class IE_EditDailyRewardsLootPanel : MonoBehaviour{
		[SerializeField] TextMeshProUGUI lootPanelLabel = null;
		[SerializeField] Button addLootGroupButton = null;
		[SerializeField] CT_GroupedListOrg missionLootListPrefab = null;
		[SerializeField] ScrollRect scrollView = null;
		[SerializeField] Transform contentParent = null;

		[SerializeField] Color lootColor = Color.green;

		LootTableInfo lootTableInfo = null;
		

		/// <summary>
		/// Rebuilt on each Show and passed to every row, with "None" always at index 0.
		/// </summary>
		List<string> itemOptions = new List<string>();

		/// <summary>
		/// Set true only after every row is built, so OnAnyValueChanged does nothing while Show is
		/// still populating rows.
		/// </summary>
		bool initialized = false;

		public void Show(IE_MainView parent, LootTableInfo lti, bool isInteractable){
			gameObject.SetActive(true);
			initialized = false;
			lootTableInfo = lti;
			itemOptions.Clear();
			itemOptions.Add("None");
			itemOptions.Add("XP");
			itemOptions.Add("Gold");
			itemOptions.Add("Gem");
			itemOptions.Add("AllyPoint");
			itemOptions.Add("PvPPoint");
			itemOptions.Add("PvPTrophy");
			itemOptions.Add("SimTicket");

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

			for (int i = 0; i < parent.equipmentRulesService.GetNumEquipmentDefinitions(); i++){
				EquipmentDefinition equipDef = parent.equipmentRulesService.GetEquipmentDefinition(i);
				// Only equipment with no recipe costs becomes an option; a null recipe list and an
				// empty one are treated the same.
				if(equipDef.recipeCosts == null || equipDef.recipeCosts.Count == 0){
					itemOptions.Add(MonocleGameConstants.GetEquipmentCurrencyName(equipDef.id));
				}
			}

			foreach (CardDefinitionInfo cardInfo in parent.cardDefinitionService.GetCardDefinitions()){
				itemOptions.Add(MonocleGameConstants.GetShardItemName(cardInfo.cardDefinitionID));
			}


			// Destroy is deferred to the end of the frame, so childCount and GetChild(i) stay
			// stable during this loop.
			for(int i = 0; i < contentParent.transform.childCount; i++){
				Destroy(contentParent.transform.GetChild(i).gameObject);
			}

			for(int i = 0; i < lootTableInfo.entries.Count; i++){
				CT_GroupedListOrg groupList = Instantiate(missionLootListPrefab, contentParent);
				groupList.transform.localScale = Vector3.one;
				List<LootTableEntryInfo> targetList = lootTableInfo.entries[i];
				groupList.PopulateForLoot("Loot Group", itemOptions, targetList, OnLootGroupRemoved, lootColor, isInteractable);
			}

			// Hidden in read-only mode. Rows added through OnAddLootGroupButton are always
			// interactable.
			addLootGroupButton.gameObject.SetActive(isInteractable);
			// A value of 1 is the top of the scroll view.
			scrollView.verticalNormalizedPosition = 1;
			initialized = true;
		}

		public void OnLootGroupRemoved(CT_GroupedListOrg waveRemoved){
			// Removes the first group that is the same list object this row was given.
			lootTableInfo.entries.Remove(waveRemoved.currentLootEntryInfoList);
			Destroy(waveRemoved.gameObject);
		}

		public void OnAnyValueChanged(){
			if(!initialized){
				return;
			}
		}

		public void OnAddLootGroupButton(){
			CT_GroupedListOrg groupList = Instantiate(missionLootListPrefab, contentParent);
			groupList.transform.localScale = Vector3.one;
			// A new group starts with one placeholder entry: "None", quantity 1, weight 1.
			List<LootTableEntryInfo> targetList = new List<LootTableEntryInfo>();
			LootTableEntryInfo newEntry = new LootTableEntryInfo(){
				itemName = "None",
				itemQuantity = 1,
				weight = 1,
			};
			targetList.Add(newEntry);
			lootTableInfo.entries.Add(targetList);
			groupList.PopulateForLoot("Loot Group", itemOptions, targetList, OnLootGroupRemoved, lootColor, true);
			// Delayed by 0.1 s instead of set immediately. A value of 0 scrolls to the bottom,
			// where the new row is.
			Invoke(nameof(ScrollToBottom), .1f);
		}

		void ScrollToBottom(){
			scrollView.verticalNormalizedPosition = 0;
		}

		public void Hide(){
			gameObject.SetActive(false);
		}

		/// <summary>
		/// Only hides the panel. It does nothing with lootTableInfo.
		/// </summary>
		public void OnOKButton(){
			Hide();
		}
	}
}
