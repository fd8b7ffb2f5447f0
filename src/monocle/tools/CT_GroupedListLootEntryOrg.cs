/*
 * Edits one loot-table row. Populate selects the dropdown option matching itemName, fills quantity
 * and weight, and can make the row read-only. OnAnyValueChanged writes the controls back into the
 * entry and then notifies the owner so it can recompute drop chances. UpdateChance shows this
 * entry's share of a weight total that the owner supplies.
 */
using System;
using jalvabex.prirovex.monocle.server.Requests;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace jalvabex.prirovex.monocle.tools
{
	public class CT_GroupedListLootEntryOrg : MonoBehaviour
	{
		[SerializeField] private Button removeButton;
		[SerializeField] private Dropdown itemIdDropdown;
		[SerializeField] private TMP_InputField quantityInput;
		[SerializeField] private TMP_InputField weightInput;
		[SerializeField] private TextMeshProUGUI chanceLabel;
		private Action anyValueChangedCallback;
		public LootTableEntryInfo currentEntry;
		/// <summary>
		/// Guards OnAnyValueChanged while Populate sets the controls, so setup does not overwrite
		/// the entry or trigger the owner's recalculation.
		/// </summary>
		private bool initialized = false;
		private Action<CT_GroupedListLootEntryOrg> removeButtonCallback;

		public void Populate(List<string> itemOptions, LootTableEntryInfo entry, Action valueChangedCallback, Action<CT_GroupedListLootEntryOrg> removeCallback, bool isInteractable = true)
		{
			initialized = false;
			currentEntry = entry;
			anyValueChangedCallback = valueChangedCallback;
			removeButtonCallback = removeCallback;

			itemIdDropdown.ClearOptions();
			itemIdDropdown.AddOptions(itemOptions);
			
			if (entry != null)
			{
				bool foundMatch = false;
				for (int i = 0; i < itemIdDropdown.options.Count; i++)
				{
					if (entry.itemName.Equals(itemIdDropdown.options[i].text))
					{
						foundMatch = true;
						itemIdDropdown.value = i;
						break;
					}
				}
				quantityInput.text = entry.itemQuantity.ToString();
				weightInput.text = entry.weight.ToString();
				// A missing item only logs an error; the dropdown keeps its default index, and the
				// next edit writes that option's name over itemName.
				if (foundMatch == false)
				{
					Debug.LogError("Failed to find dropdown entry for " + entry.itemName);
				}
			}

			// Read-only rows hide the remove button entirely instead of greying it out.
			removeButton.gameObject.SetActive(isInteractable);
			itemIdDropdown.interactable = isInteractable;
			quantityInput.interactable = isInteractable;
			weightInput.interactable = isInteractable;

			initialized = true;
		}

		public void UpdateChance(int poolTotal)
		{
			// Example: weight 3 in a pool of 12 gives 3/12*100 = 25 and displays "25.00%". A
			// poolTotal of 0 uses float division, so it shows NaN or Infinity instead of throwing.
			chanceLabel.text = string.Format("{0:F}%", (currentEntry.weight / (float)poolTotal) * 100f);
		}

		public void OnAnyValueChanged()
		{
			if (!initialized)
				return;
			
			currentEntry.itemName = itemIdDropdown.options[itemIdDropdown.value].text;
			// int.Parse throws on empty or non-numeric text, which stops the remaining fields and
			// the owner callback from running.
			currentEntry.itemQuantity = int.Parse(quantityInput.text);
			currentEntry.weight = int.Parse(weightInput.text);

			if (anyValueChangedCallback != null)
			{
				anyValueChangedCallback();
			}
		}

		public void OnRemoveButton()
		{
			Debug.Log("OnRemoveButton");
			if (removeButtonCallback != null)
			{
				removeButtonCallback(this);
			}
		}
	}
}
