/*
 * Builds one group of editable rows under this transform, for either loot entries or mission
 * enemies. Each Populate call clears the children, adds a label row, one row per model entry and
 * an add row that is kept last. The rows mutate the list that was passed in, so edits land
 * directly in the caller's model. When a removal empties the group, the owner's removed callback
 * runs. For loot, RefreshChance sums the weights in the model list and passes the total to every
 * tracked row to show its percentage.
 */
using System;
using jalvabex.prirovex.monocle.server.Requests;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace jalvabex.prirovex.monocle.tools
{
	public class CT_GroupedListOrg : MonoBehaviour
	{
		[SerializeField] private CT_GroupedListLabelEntryOrg groupedListLootLabelEntryOrgPrefab;
		[SerializeField] private CT_GroupedListLabelEntryOrg groupedListEnemyLabelEntryOrgPrefab;
		[SerializeField] private CT_GroupedListLabelEntryOrg groupedListLabelEntryOrgPrefab;
		[SerializeField] private CT_GroupedListLootEntryOrg groupedListLootEntryOrgPrefab;
		[SerializeField] private CT_GroupedListEnemyEntryOrg groupedListEnemyEntryOrgPrefab;
		[SerializeField] private CT_GroupedListAddEntryOrg groupedListAddEntryOrgPrefab;
		[SerializeField] private Image backgroundImage;
		/// <summary>
		/// Holds the same list the caller passed, except that a null argument is replaced by a new
		/// list, which callers can read back through this public field.
		/// </summary>
		public List<LootTableEntryInfo> currentLootEntryInfoList;
		public List<MissionEnemyInfo> currentEnemyInfoList;
		private List<string> currentItemOptions;
		private Color currentLootGroupColor;
		private bool initialized = false;
		private Action<CT_GroupedListOrg> listRemovedCallback;
		/// <summary>
		/// Tracks loot rows only, so RefreshChance can reach them; enemy rows are not tracked.
		/// </summary>
		private List<CT_GroupedListLootEntryOrg> lootEntriesList = new List<CT_GroupedListLootEntryOrg>();
		private CT_GroupedListAddEntryOrg currentAddEntry;

		public void PopulateForLoot(string groupLabel, List<string> itemOptions, List<LootTableEntryInfo> entryList, Action<CT_GroupedListOrg> removedCallback, Color groupColor, bool isInteractable)
		{
			initialized = false;
			currentLootEntryInfoList = entryList;
			currentLootGroupColor = groupColor;
			backgroundImage.color = currentLootGroupColor;
			listRemovedCallback = removedCallback;
			if (currentLootEntryInfoList == null)
			{
				currentLootEntryInfoList = new List<LootTableEntryInfo>();
			}
			currentItemOptions = itemOptions;
			
			// Destroy is deferred to the end of the frame, so childCount does not shrink during
			// the loop and forward indexing reaches every old child.
			for (int i = 0; i<transform.childCount; i++)
			{
				Destroy(transform.GetChild(i).gameObject);
			}
			
			CT_GroupedListLabelEntryOrg entry = Instantiate(groupedListLootLabelEntryOrgPrefab, transform);
			entry.transform.localScale = Vector3.one;
			entry.rowLabel.text = groupLabel;
			// Drops references to rows whose objects are being destroyed, so they are not updated
			// again.
			lootEntriesList.Clear();

			for (int j = 0; j < currentLootEntryInfoList.Count; j++)
			{
				AddLootEntry(currentLootEntryInfoList[j], isInteractable);
			}

			// Read-only groups get no add row, so users cannot append entries to them.
			if (isInteractable)
			{
				currentAddEntry = Instantiate(groupedListAddEntryOrgPrefab, transform);
				currentAddEntry.transform.localScale = Vector3.one;
				currentAddEntry.addButton.onClick.AddListener(delegate
				{
					AddLootEntry(null);
				});
			}

			// Needed here because AddLootEntry skips RefreshChance while initialized is false.
			RefreshChance();

			initialized = true;
		}

		private void AddLootEntry(LootTableEntryInfo entry, bool isInteractable = true)
		{
			if (entry == null)
			{
				// A new entry defaults to item "None" with quantity 1 and weight 1. It is added to
				// the model before its row, so the chance total already includes it.
				entry = new LootTableEntryInfo();
				entry.itemName = "None";
				entry.itemQuantity = 1;
				entry.weight = 1;
				currentLootEntryInfoList.Add(entry);
			}

			CT_GroupedListLootEntryOrg lootEntry = Instantiate(groupedListLootEntryOrgPrefab, transform);
			lootEntry.transform.localScale = Vector3.one;
			lootEntry.Populate(currentItemOptions, entry, OnAnyValueChanged, OnLootEntryRemoved, isInteractable);
			lootEntriesList.Add(lootEntry);

			if (currentAddEntry != null)
			{
				// Moves the add row back below the newly instantiated row.
				currentAddEntry.transform.SetAsLastSibling();
			}

			if (initialized)
			{
				RefreshChance();
			}
		}

		public void PopulateForEnemies(string groupLabel, List<string> itemOptions, List<MissionEnemyInfo> enemyList, Action<CT_GroupedListOrg> removedCallback)
		{
			initialized = false;
			currentItemOptions = itemOptions;
			currentEnemyInfoList = enemyList;
			listRemovedCallback = removedCallback;

			for (int i = 0; i<transform.childCount; i++)
			{
				Destroy(transform.GetChild(i).gameObject);
			}

			CT_GroupedListLabelEntryOrg entry = Instantiate(groupedListEnemyLabelEntryOrgPrefab, transform);
			entry.transform.localScale = Vector3.one;
			
			entry.rowLabel.text = groupLabel;
			lootEntriesList.Clear();

			if (enemyList != null)
			{
				for (int i = 0; i < enemyList.Count; i++)
				{
					AddEnemyEntry(enemyList[i]);
				}
			}

			currentAddEntry = Instantiate(groupedListAddEntryOrgPrefab, transform);
			currentAddEntry.transform.localScale = Vector3.one;

			// The add button clones the last entry in the list, so a new enemy starts with the
			// same settings. Because enemyList is the list that receives the clone, the clone
			// becomes the next "last". If the list is empty or its last item is null,
			// AddEnemyEntry creates a blank entry instead.
			currentAddEntry.addButton.onClick.AddListener(delegate
			{
				MissionEnemyInfo newClone = null;
				if (enemyList != null && enemyList.Count > 0)
				{
					MissionEnemyInfo clonedEntry = enemyList[enemyList.Count - 1];
					if (clonedEntry != null)
					{
						newClone = new MissionEnemyInfo(clonedEntry);
						currentEnemyInfoList.Add(newClone);
					}
				}
				
				AddEnemyEntry(newClone);
			});


			initialized = true;
		}

		private void AddEnemyEntry(MissionEnemyInfo entry)
		{
			if (entry == null)
			{
				entry = new MissionEnemyInfo();
				// An empty id makes the row's Populate choose the first dropdown option and store
				// it.
				entry.cardDefinitionID = string.Empty;
				currentEnemyInfoList.Add(entry);
			}

			CT_GroupedListEnemyEntryOrg enemyEntry = Instantiate(groupedListEnemyEntryOrgPrefab, transform);
			enemyEntry.transform.localScale = Vector3.one;
			enemyEntry.Populate(currentItemOptions, entry, OnEnemyEntryRemoved);

			if (currentAddEntry != null)
			{
				currentAddEntry.transform.SetAsLastSibling();
			}
		}

		public void OnEnemyEntryRemoved(CT_GroupedListEnemyEntryOrg entry)
		{
			currentEnemyInfoList.Remove(entry.currentEntry);
			Destroy(entry.gameObject);
			// An emptied group notifies the owner; this object itself is not destroyed here.
			if (currentEnemyInfoList.Count <= 0 && listRemovedCallback != null)
			{
				listRemovedCallback(this);
			}
		}

		public void OnLootEntryRemoved(CT_GroupedListLootEntryOrg entry)
		{
			// The row is untracked before RefreshChance, so the totals and labels cover only the
			// remaining rows.
			lootEntriesList.Remove(entry);
			currentLootEntryInfoList.Remove(entry.currentEntry);
			Destroy(entry.gameObject);
			if (currentLootEntryInfoList.Count <= 0 && listRemovedCallback != null)
			{
				listRemovedCallback(this);
			}

			if (initialized)
			{
				RefreshChance();
			}
		}

		public void OnAnyValueChanged()
		{
			if (!initialized)
				return;

			RefreshChance();
		}

		/// <summary>
		/// Example: weights 1 and 3 give a pool of 4, so the rows show "25.00%" and "75.00%".
		/// </summary>
		public void RefreshChance()
		{
			if (currentLootEntryInfoList != null)
			{
				// collect the total weight of the pool
				int poolTotal = 0;
				for (int i = 0; i < currentLootEntryInfoList.Count; i++)
				{
					LootTableEntryInfo entry = currentLootEntryInfoList[i];
					poolTotal += entry.weight;
				}

				// loop through again and update the display
				for (int i = 0; i < lootEntriesList.Count; i++)
				{
					CT_GroupedListLootEntryOrg listEntry = lootEntriesList[i];
					listEntry.UpdateChance(poolTotal);
				}
			}
		}
	}
}
