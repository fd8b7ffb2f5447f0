/*
 * Edits one mission-enemy row inside a grouped editor list. Populate fills the id and type
 * dropdowns, selects the options that match the entry and writes defaults back into the entry when
 * its fields are empty. OnAnyValueChanged copies the widget values back into that same entry
 * object. The initialized flag keeps that write-back off while Populate is still setting the
 * widgets. OnRemoveButton passes this row to the owner's callback, which removes it.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace jalvabex.prirovex.monocle.tools
{
	public class CT_GroupedListEnemyEntryOrg : MonoBehaviour
	{
		public Dropdown enemyIdDropdown;
		public TMP_InputField levelInput;
		public TMP_InputField evoLevelInput;
		public Dropdown enemyTypeDropdown;
		public MissionEnemyInfo currentEntry;
		/// <summary>
		/// Stays false while Populate runs, so change events raised by setting dropdown values or
		/// input text do not write a half-filled state into the entry.
		/// </summary>
		private bool initialized = false;
		private Action<CT_GroupedListEnemyEntryOrg> removeButtonCallback;

		public void Populate(List<string> itemOptions, MissionEnemyInfo entry, Action<CT_GroupedListEnemyEntryOrg> removeCallback)
		{
			initialized = false;
			currentEntry = entry;
			removeButtonCallback = removeCallback;

			enemyIdDropdown.ClearOptions();
			enemyIdDropdown.AddOptions(itemOptions);

			enemyTypeDropdown.ClearOptions();
			List<string> enemyTypes = new List<string>();
			foreach (MissionEnemyInfo.MissionEnemyTypes type in Enum.GetValues(typeof(MissionEnemyInfo.MissionEnemyTypes)))
			{
				enemyTypes.Add(type.ToString());
			}

			enemyTypeDropdown.AddOptions(enemyTypes);

			if (entry != null)
			{
				// An empty id takes the first option, so itemOptions must not be empty or reading
				// options[0] throws.
				if (string.IsNullOrEmpty(entry.cardDefinitionID))
				{
					entry.cardDefinitionID = enemyIdDropdown.options[0].text;
				}
				else
				{
					bool foundMatch = false;
					for (int i = 0; i < enemyIdDropdown.options.Count; i++)
					{
						if (entry.cardDefinitionID.Equals(enemyIdDropdown.options[i].text))
						{
							foundMatch = true;
							enemyIdDropdown.value = i;
							break;
						}
					}
					if (foundMatch == false)
					{
						Debug.LogError("Failed to find dropdown entry for " + entry.cardDefinitionID);
					}
				}

				if (string.IsNullOrEmpty(entry.enemyType))
				{
					// The default is written only to the model; the type dropdown is left at
					// whatever index it already shows.
					entry.enemyType = MissionEnemyInfo.MissionEnemyTypes.Normal.ToString();
				}
				else
				{
					bool foundMatch = false;
					for (int i = 0; i < enemyTypeDropdown.options.Count; i++)
					{
						if (entry.enemyType.Equals(enemyTypeDropdown.options[i].text))
						{
							foundMatch = true;
							enemyTypeDropdown.value = i;
							break;
						}
					}
					if (foundMatch == false)
					{
						// On a miss the dropdown keeps its previous selection, and the next
						// OnAnyValueChanged writes that option over the stored type.
						Debug.LogError("Failed to find dropdown entry for " + entry.cardDefinitionID + ":" + entry.enemyType);
					}
				}

				levelInput.text = entry.cardLevel.ToString();
				evoLevelInput.text = entry.evoLevel.ToString();
			}

			initialized = true;
		}

		public void OnAnyValueChanged()
		{
			if (!initialized)
			{
				return;
			}
			currentEntry.cardDefinitionID = enemyIdDropdown.options[enemyIdDropdown.value].text;
			currentEntry.enemyType = enemyTypeDropdown.options[enemyTypeDropdown.value].text;
			// int.Parse throws on empty or non-numeric level text, leaving the evo level
			// unchanged; the evo level uses TryParse, which stores 0 when parsing fails.
			currentEntry.cardLevel = int.Parse(levelInput.text);
			int.TryParse(evoLevelInput.text, out currentEntry.evoLevel);
		}

		public void OnRemoveButton()
		{
			Debug.Log("OnRemoveButton");
			if (removeButtonCallback != null)
			{
				// The owner decides what removal means, such as dropping the model entry and
				// destroying this object.
				removeButtonCallback(this);
			}
		}
	}
}
